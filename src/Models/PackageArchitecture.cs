/*
 * Architectures selectable as an enum with display names; PackageArchitectureValue holds the
 * string forms, the enum names matching All and X64, while X86 exists only as a string.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine.Models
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
        public const string All = "windows_all";
        public const string X64 = "windows_x64";
        public const string X86 = "windows_x86";
    }
}
