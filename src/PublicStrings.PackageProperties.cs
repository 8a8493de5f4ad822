/*
 * Holds labels for the supported-architecture choices and example Windows paths shown as hints for
 * install locations. The paths are verbatim strings, so their backslashes are literal.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static partial class PublicStrings
    {
        #region Package Properties
        public const string ArchitectureAny = "Windows 32-bit and 64-bit";
        public const string ArchitectureX64 = "Windows 64-bit only";
        public const string BootVolumeHintPath = @"C:\";
        public const string DesktopHintPath = @"C:\Users\Public\Desktop";
        public const string DocumentsHintPath = @"C:\Users\Public\Documents";
        public const string HomeHintPath = @"C:\Users\Public\";
        public const string NationalInstrumentsShared32HintPath = @"C:\Program Files (x86)\National Instruments\Shared";
        public const string NationalInstrumentsShared64HintPath = @"C:\Program Files\National Instruments\Shared";
        public const string ProgramFiles32HintPath = @"C:\Program Files (x86)";
        public const string ProgramFiles64HintPath = @"C:\Program Files";
        public const string ProgramMenuHintPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\";
        public const string ProgramDataHintPath = @"C:\ProgramData";
        public const string StartupHintPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Startup";
        /// <summary>
        /// On 64-bit Windows, SysWOW64 holds the 32-bit system files and system32 holds the 64-bit
        /// ones, which is the pairing these two hints follow.
        /// </summary>
        public const string System32HintPath = @"C:\WINDOWS\SysWOW64";
        public const string System64HintPath = @"C:\WINDOWS\system32";
        /// <summary>
        /// The angle-bracket parts are literal display text, not format placeholders.
        /// </summary>
        public const string TempHintPath = @"C:\Users\<user>\AppData\Local\Temp\<Temporary Sub-directory per Package>"; 
        #endregion
    }
}
