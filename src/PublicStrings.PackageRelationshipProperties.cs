/*
 * Holds the labels and descriptions for a relationship's version choices: any version, auto-update
 * to the last built version, or a custom version.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static partial class PublicStrings
    {
        #region Package Relationships
        public const string AnyVersion = "Any Version";
        public const string VersionAutoUpdate = "Auto-update";
        public const string VersionAutoUpdateDescription = "The version will update to match the last built version";
        public const string VersionCustom = "Custom";
        public const string VersionCustomDescription = "Specify a specific version"; 
        #endregion
    }
}
