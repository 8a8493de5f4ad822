using System;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents all the target root directories.
    /// </summary>
    /// <remarks>
    /// This is a subset of <see cref="SourceRootDirectoryMapper"/>.
    /// </remarks>
    public class TargetRootDirectoryMapper : RootDirectoryMapper<TargetRootDirectory>, ITargetRootDirectoryMapper
    {
        private readonly IEnvironmentAccessor _environmentAccessor;
        private bool _targetRootDirectoriesCreated;

        /// <summary>
        /// The default root directory.
        /// </summary>
        public TargetRootDirectory DefaultRootDirectory { get; private set; }

        /// <summary>
        /// Gets the current system architecture.
        /// </summary>
        public PackageArchitecture SystemArchitecture
        {
            get
            {
                // A 64-bit operating system maps to windows_x64 even when the current process is
                // 32-bit.
                return _environmentAccessor.Is64BitOperatingSystem
                    ? PackageArchitecture.windows_x64
                    : PackageArchitecture.windows_all;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetRootDirectoryMapper"/> class.
        /// </summary>
        /// <param name="environmentAccessor">The environment accessor.</param>
        public TargetRootDirectoryMapper(IEnvironmentAccessor environmentAccessor)
        {
            _environmentAccessor = environmentAccessor;
            InitializeTargetRootDirectories();
        }

        /// <summary>
        /// Gets the image path variable of the root of the provided logical path.
        /// </summary>
        public string GetNiPathNameFromLogicalName(string logicalPath)
        {
            // Throws a NullReferenceException when no root matches, whereas
            // ConvertLogicalToNiPathNamePath returns null in that case.
            return GetRootDirectoryOfLogicalName(logicalPath).NiPathName;
        }

        /// <summary>
        /// Gets the logical name of the root of the provided image path.
        /// </summary>
        public string GetLogicalNameFromNiPath(string niPath)
        {
            // Throws a NullReferenceException when no root prefixes the path, because
            // GetTargetRootOfNiPath returns null.
            return GetTargetRootOfNiPath(niPath).LogicalName;
        }

        /// <summary>
        /// Converts a logical path to a NI image path name.
        /// </summary>
        /// <param name="logicalRelativePath">The logical relative path.</param>
        public string ConvertLogicalToNiPathNamePath(string logicalRelativePath)
        {
            var matchedTargetRoot = GetRootDirectoryOfLogicalName(logicalRelativePath);

            // Only the first occurrence is replaced, ignoring case, so a later path segment that
            // repeats the logical name is left alone.
            return matchedTargetRoot == null
                ? null
                : logicalRelativePath.ReplaceFirstOccurrenceIgnoreCase(
                    matchedTargetRoot.LogicalName,
                    matchedTargetRoot.NiPathName);
        }

        /// <summary>
        /// Converts an absolute physical path to a relative path prefixed with the image path variable of its root.
        /// </summary>
        /// <param name="physicalPath">The absolute physical path.</param>
        /// <param name="directoriesToIgnore">An array of directories to ignore when resolving the physical path.</param>
        /// <returns>A relative path with the image path variable prefix (e.g. BootVolume\Programs).</returns>
        public string ConvertPhysicalPathToNiPathNamePath(string physicalPath, params TargetRootDirectory[] directoriesToIgnore)
        {
            var targetRootMatch = GetRootDirectoryOfPhysicalPath(physicalPath, directoriesToIgnore);

            if (targetRootMatch == null)
            {
                return null;
            }

            // Drops a trailing separator from the root so the remaining text keeps its leading
            // one. For root "C:\" and "C:\Temp\a", the index becomes 2, giving "\Temp\a" and
            // "BootVolume\Temp\a".
            var indexOfStartingPhysicalPath = targetRootMatch.PhysicalPath.Length;
            if ((targetRootMatch.PhysicalPath[indexOfStartingPhysicalPath - 1] == NiLongPath.DirectorySeparatorChar) ||
                (targetRootMatch.PhysicalPath[indexOfStartingPhysicalPath - 1] == NiLongPath.AltDirectorySeparatorChar))
            {
                indexOfStartingPhysicalPath--;
            }

            var trimmedPhysicalPath = physicalPath.Substring(indexOfStartingPhysicalPath);

            return targetRootMatch.NiPathName + trimmedPhysicalPath;
        }

        /// <summary>
        /// Gets the target stage path by joining the provided stage directory and destination relative path.
        /// </summary>
        /// <param name="stageDirectory">The stage path.</param>
        /// <param name="destinationLogicalName">The destination logical name.</param>
        public string GetTargetStagePath(string stageDirectory, string destinationLogicalName)
        {
            var niPath = ConvertLogicalToNiPathNamePath(destinationLogicalName);
            // A null niPath, when no root matches, is passed straight to Combine.
            return NiLongPath.Combine(stageDirectory, niPath);
        }

        /// <summary>
        /// Find a specific target root based on the provided logical name.
        /// </summary>
        /// <param name="logicalName">  The logical name. </param>
        /// <returns></returns>
        public ITargetRootDirectory FindTargetRoot(string logicalName)
        {
            // Matching here is exact and case-sensitive, and an unknown name throws
            // InvalidOperationException.
            return RootDirectories.First(x => x.LogicalName == logicalName);
        }

        /// <summary>
        /// Returns whether the logical name is a valid target root.
        /// </summary>
        /// <param name="destinationLogicalName">Name of the destination logical.</param>
        /// <returns><c>true</c> if the provided logical name is valid target root; otherwise <c>false</c>.</returns>
        public bool TargetRootExists(string destinationLogicalName)
        {
            // Unlike FindTargetRoot, this accepts a path that continues below the root, such as
            // "[Desktop]\sub".
            return RootDirectories.FirstOrDefault(x => destinationLogicalName.PathStartsWith(x.LogicalName)) != null;
        }

        private TargetRootDirectory GetTargetRootOfNiPath(string niPath)
        {
            // Longest-first order by descending name means "ni-paths-NISHAREDDIR64" is tried
            // before its prefix "ni-paths-NISHAREDDIR", so the 32-bit root cannot capture 64-bit
            // paths.
            var roots = RootDirectories.OrderByDescending(x => x.NiPathName);

            foreach (var targetRootMaybe in roots)
            {
                // The prefix test ignores case under the invariant culture.
                var matchesForThisRoot = niPath.StartsWith(targetRootMaybe.NiPathName, true, CultureInfo.InvariantCulture);
                if (matchesForThisRoot)
                {
                    return targetRootMaybe;
                }
            }

            return null;
        }

        private void InitializeTargetRootDirectories()
        {
            if (_targetRootDirectoriesCreated)
            {
                return;
            }

            _targetRootDirectoriesCreated = true;

            // This default is a separate instance from the [BootVolume] entry in the list, so the
            // two are equal in value but not in reference.
            DefaultRootDirectory = new TargetRootDirectory("[BootVolume]", "BootVolume", NiLongPath.GetPathRoot(_environmentAccessor.GetFolderPath(Environment.SpecialFolder.Windows)), PublicStrings.BootVolumeHintPath);

            // The 64-bit roots are created first because each 32-bit root below needs one as its
            // adoption source.
            Arch64TargetRootDirectory programFiles64TargetRoot = new Arch64TargetRootDirectory(
                "[Program Files (64-bit)]",
                "ProgramFiles_64",
                _environmentAccessor.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                PublicStrings.ProgramFiles64HintPath);

            Arch64TargetRootDirectory system64TargetRoot = new Arch64TargetRootDirectory(
                "[System (64-bit)]",
                "System_64",
                _environmentAccessor.GetFolderPath(Environment.SpecialFolder.System),
                PublicStrings.System64HintPath);

            Arch64TargetRootDirectory niShared64TargetRoot = new Arch64TargetRootDirectory(
                "[National Instruments Shared (64-bit)]",
                "ni-paths-NISHAREDDIR64",
                NiLongPath.Combine(GetNiDir64Bit(), "Shared"),
                PublicStrings.NationalInstrumentsShared64HintPath);

            var targetRootDirectories = new TargetRootDirectory[]
            {
                new TargetRootDirectory("[BootVolume]", "BootVolume", NiLongPath.GetPathRoot(_environmentAccessor.GetFolderPath(Environment.SpecialFolder.Windows)), PublicStrings.BootVolumeHintPath),
                new TargetRootDirectory("[Desktop]", "Desktop", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), PublicStrings.DesktopHintPath),
                new TargetRootDirectory("[Documents]", "Documents", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.CommonDocuments), PublicStrings.DocumentsHintPath),
                new TargetRootDirectory("[Home]", "Home", _environmentAccessor.GetEnvironmentVariable("Public"), PublicStrings.HomeHintPath),
                new Arch32TargetRootDirectory(
                    "[Program Files (32-bit)]",
                    "ProgramFiles_32",
                    _environmentAccessor.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    PublicStrings.ProgramFiles32HintPath,
                    programFiles64TargetRoot),
                programFiles64TargetRoot,
                new TargetRootDirectory("[Program Menu]", "ProgramMenu", NiLongPath.Combine(_environmentAccessor.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs"), PublicStrings.ProgramMenuHintPath),
                new TargetRootDirectory("[ProgramData]", "ProgramData", _environmentAccessor.GetEnvironmentVariable("ProgramData"), PublicStrings.ProgramDataHintPath),
                new TargetRootDirectory("[Startup]", "Startup", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.CommonStartup), PublicStrings.StartupHintPath),
                new Arch32TargetRootDirectory(
                    "[System (32-bit)]",
                    "System_32",
                    _environmentAccessor.GetFolderPath(Environment.SpecialFolder.SystemX86),
                    PublicStrings.System32HintPath,
                    system64TargetRoot),
                system64TargetRoot,
                new TargetRootDirectory("[Temp]", "NIPkgMgrTempUnique", _environmentAccessor.GetEnvironmentVariable("TEMP"), PublicStrings.TempHintPath),
                new Arch32TargetRootDirectory(
                    "[National Instruments Shared (32-bit)]",
                    "ni-paths-NISHAREDDIR",
                    NiLongPath.Combine(GetNiDir32Bit(), "Shared"),
                    PublicStrings.NationalInstrumentsShared32HintPath,
                    niShared64TargetRoot),
                niShared64TargetRoot
        };

            // List order is kept; each 32-bit root sits just before its 64-bit partner.
            AddRootDirectories(targetRootDirectories);
        }

        /// <summary>
        /// Get current 32-bit dir from registry. 
        /// </summary>
        /// <returns></returns>
        public string GetNiDir32Bit()
        {
            try
            {
                // Always reads the 32-bit registry view, whatever the bitness of the process.
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using var localKey = baseKey.OpenSubKey(@"SOFTWARE\National Instruments\Common\Installer");
                if (localKey != null)
                {
                    var regValue = localKey.GetValue("NIDIR");

                    // A missing value gives an empty string, so Combine then yields the relative path
                    // "Shared".
                    return regValue?.ToString() ?? string.Empty;
                }
                return string.Empty;
            }
            catch (Exception ex) when (ExceptionFilter.Registry(ex))
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get current 64-bit dir from registry. 
        /// </summary>
        /// <returns></returns>
        public string GetNiDir64Bit()
        {
            // A 32-bit process falls back to the 32-bit directory, so both Shared roots then
            // resolve to the same physical path.
            if (!_environmentAccessor.Is64BitProcess)
            {
                return GetNiDir32Bit();
            }

            try
            {
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var localKey = baseKey.OpenSubKey(@"SOFTWARE\National Instruments\Common\Installer");
                if (localKey != null)
                {
                    var regValue = localKey.GetValue("NIDIR64");

                    return regValue?.ToString() ?? string.Empty;
                }
                return string.Empty;
            }
            catch (Exception ex) when (ExceptionFilter.Registry(ex))
            {
                return string.Empty;
            }
        }
    }
}
