/*
 * Known Section values for a package, as the exact strings stored under the Section key; Section
 * properties elsewhere are string-typed, so these constants supply the spellings.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public static class PackageSectionValue
    {
        public const string ProgrammingEnvironments = "Programming Environments";
        public const string ApplicationSoftware = "Application Software";
        public const string AddOns = "Add-Ons";
        public const string Drivers = "Drivers";
        public const string Runtime = "Runtime";
        public const string Utilities = "Utilities";
        public const string Documentation = "Documentation";
        public const string Infrastructure = "Infrastructure";
    }
}
