/*
 * Gives each package section twice: as string constants and as an enum whose Display names carry
 * the same text as those constants. The one exception is Infrastructure, so code that maps between
 * the two by display text must treat that member apart.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class PackageSectionValue
    {
        public const string APPLICATION_SOFTWARE = "Application Software";
        public const string PROGRAMMING_ENVIRONMENTS = "Programming Environments";
        public const string ADD_ONS = "Add-Ons";
        public const string DRIVERS = "Drivers";
        public const string RUNTIME = "Runtime";
        public const string UTILITIES = "Utilities";
        public const string DOCUMENTATION = "Documentation";
        public const string INFRASTRUCTURE = "Infrastructure";
    }

    /// <summary>
    /// Members take values 0 through 7 in declaration order, so inserting or reordering members
    /// changes any stored numeric value.
    /// </summary>
    public enum PackageCategory
    {
        [Display(Name = "Application Software")]
        ApplicationSoftware,

        [Display(Name = "Programming Environments")]
        ProgrammingEnvironments,

        [Display(Name = "Add-Ons")]
        AddOns,

        [Display(Name = "Drivers")]
        Drivers,

        [Display(Name = "Runtime")]
        Runtime,

        [Display(Name = "Utilities")]
        Utilities,

        [Display(Name = "Documentation")]
        Documentation,

        /// <summary>
        /// The " (hidden)" suffix makes this display name differ from
        /// PackageSectionValue.INFRASTRUCTURE.
        /// </summary>
        [Display(Name = "Infrastructure (hidden)")]
        Infrastructure,
    }
}
