/*
 * Holds staging and build messages, most of them format strings filled positionally.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    static partial class PublicStrings
    {
        #region Staging Exceptions

        public const string ShortcutTargetNotFound = "The shortcut `{0}` targets the package item `{1}` that could not be found. The shortcut was removed.";
        public const string DistributionItemCopyFailed = "Copy of '{0}' failed";
        /// <summary>
        /// This is the singular form for a count of one. FilesIncludedWithoutProcessing takes any
        /// other count as {0}.
        /// </summary>
        public const string FileIncludedWithoutProcessing = "No processing or modification on 1 file";
        public const string FilesIncludedWithoutProcessing = "No processing or modification on {0} files";
        /// <summary>
        /// Takes four values in order: the referencing package, the referenced package, and the
        /// referenced package's file name and version.
        /// </summary>
        public const string PackageReferencesPackage = "Package '{0}' references '{1}' (filename '{2}', version '{3}') which could not be found in the solution and is not installed.";
        public const string InvalidBuildTarget = "Invalid build target";
        public const string InvalidCleanTarget = "Invalid clean target";

        #endregion
    }
}
