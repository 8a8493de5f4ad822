/*
 * Holds the warnings raised when a saved solution cannot be fully resolved on load. Entries with
 * {0}, {1} or {2} are format strings filled positionally.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    static partial class PublicStrings
    {
        #region Solution Exceptions

        /// <summary>
        /// The string starts with two newlines so that, when appended to another warning, it reads
        /// as a separate paragraph.
        /// </summary>
        public const string SolutionLoadWarningAdditionalDetails = "\n\nAdditional information can be found in the Output pane.";
        public const string SourceItemLogicalPathCannotBeResolved = "The source item '{0}' is located in a source root directory that could not be resolved.";
        public const string DistributionItemLogicalPathCannotBeResolved = "The package item '{0}' is configured to deploy to a target root directory that could not be resolved. The package item was removed.";
        /// <summary>
        /// Takes three values: {0} and {1} are joined by a backslash, and {2} follows after a
        /// space.
        /// </summary>
        public const string CustomExecuteRootLogicalNameCannotBeResolved = "The custom execute '{0}\\{1} {2}' is located in a source root directory that could not be resolved. The custom execute item was removed.";
        public const string PluginOptionsCannotBeResolved = "Package Builder could not read the '{0}' setting from the solution.";
        public const string PathCannotBeDiscovered = "Package Builder will not be able to perform discovery on the following source item: '{0}'";
        public const string PackageDependencyNotFound = "The package '{0}' references the missing package '{1}' with a relation of '{2}'";
        #endregion
    }
}
