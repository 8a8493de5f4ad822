/*
 * Names package architectures two ways: an enum whose member names spell the same text as the ALL
 * and X64 constants, and string constants.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine
{
    public enum PackageArchitecture
    {
        [Display(Name = PublicStrings.ArchitectureAny)]
        windows_all,

        [Display(Name = PublicStrings.ArchitectureX64)]
        windows_x64
    }

    public static class PackageArchitectureValue
    {
        public const string ALL = "windows_all";
        public const string X64 = "windows_x64";
        /// <summary>
        /// Has no matching PackageArchitecture enum member.
        /// </summary>
        public const string X86 = "windows_x86";
    }
}
