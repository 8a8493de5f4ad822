/*
 * Produces environment text for logging: processor bitness, a readable Windows name with service
 * pack and bitness, and this assembly's version. Config must be called first to set the shared
 * accessor that the processor and OS queries read. Without it, those calls throw a
 * NullReferenceException, while GetObnenoVersion does not use the accessor.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class LoggingUtilities
    {
        private static IEnvironmentAccessor _environmentAccessor;

        public static void Config(IEnvironmentAccessor envAccessor)
        {
            _environmentAccessor = envAccessor;
        }

        public static string GetObnenoCpuArchitecture()
        {
            // Only the first three characters are compared, ignoring case. "AMD64" or "ARM64"
            // gives Bit64 and "x86" gives Bit32. A missing or empty variable also gives Bit32.
            string processorArchitecture = _environmentAccessor.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

            if (!string.IsNullOrEmpty(processorArchitecture) &&
                String.Compare(
                    processorArchitecture, 
                    0, 
                    "x86", 
                    0, 
                    3, 
                    true, 
                    CultureInfo.InvariantCulture
                ) != 0)          
            {          
                return SharedEngineStrings.Bit64;
            } 

            return SharedEngineStrings.Bit32;
        }

        public static string GetOsInfo()
        {
            // Get the operating system information.
            OperatingSystem osInfo = _environmentAccessor.OsVersion;
            Version version = osInfo.Version;

            // Determine the platform.
            string osName = "unknown";
            // The platform test reads the process's own Environment.OSVersion, while the version
            // numbers come from the accessor.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Only majors 3 to 6 are named. Any other major, such as 10, and minor 4 or above
                // under major 6, leave "unknown", giving "Windows unknown".
                switch (version.Major)
                {
                    case 3:
                        osName = "NT 3.51";
                        break;
                    case 4:
                        osName = "NT 4.0";
                        break;
                    case 5:
                        // Under major 5 only minor 0 is "2000"; every other minor, such as 1 or 2,
                        // is reported as "XP".
                        osName = version.Minor == 0 ? "2000" : "XP";
                        break;

                    // Vista, 7, 8 & 8.1 return version 6
                    case 6:
                        if (version.Minor == 0)
                        {
                            osName = "Vista";
                        }
                        else if (version.Minor == 1)
                        {
                            osName = "7";
                        }
                        else if (version.Minor == 2)
                        {
                            osName = "8";
                        }
                        else if (version.Minor == 3)
                        {
                            osName = "8.1";
                        }
                        break;
                }
            }

            osName = "Windows " + osName;
            if (!string.IsNullOrEmpty(osInfo.ServicePack))
            {
                // Append service pack version.
                osName = osName + " " + osInfo.ServicePack;
            }

            // Append process size.
            string processSize = _environmentAccessor.Is64BitOperatingSystem ? SharedEngineStrings.Bit64 : SharedEngineStrings.Bit32;
            // The appended text reflects the operating system's bitness from
            // Is64BitOperatingSystem. For example, version 6.1 with service pack "Service Pack 1"
            // on a 64-bit system gives "Windows 7 Service Pack 1" followed by
            // SharedEngineStrings.Bit64.
            osName = osName + " " + processSize;

            return osName;
        }

        public static string GetObnenoVersion()
        {
            // This is the version of the assembly that contains this code, as returned by
            // GetExecutingAssembly.
            return Assembly.GetExecutingAssembly()?.GetName()?.Version.ToString();
        }
    }
}
