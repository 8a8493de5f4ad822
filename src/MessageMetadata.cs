/*
 * A fixed catalog of user-facing log messages, held as static read-only instances of a sealed
 * class with a private constructor, so no other code can add entries. Each entry pairs a numeric
 * code with a LogLevel and a format text whose placeholders take the log message parameters. Codes
 * run from 1001 to 1039 in declaration order. Two entries also carry a reason and a solution to
 * show with the message; all the others leave both null. The class is marked Serializable, and
 * every property is get-only, so an entry cannot change after its static initializer runs.
 */
using System;

namespace NationalInstruments.PackageBuilder.ErrorCodes
{
    /// <summary>
    /// The level of a log entry.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// With no explicit values, the declaration order fixes the underlying numbers: Error 0,
        /// Warning 1, Info 2, Internal 3. Reordering the members changes any level stored or
        /// compared as a number.
        /// </summary>
        Error,
        Warning,
        Info,
        /// <summary>
        /// In this catalog, only UnexpectedException uses this level.
        /// </summary>
        Internal
    }

    /// <summary>
    /// A user-facing message: its format text ({0}, {1}… take the log message parameters), level,
    /// distinct code and, where given, the reason and solution shown with it.
    /// </summary>
    [Serializable]
    public sealed class MessageMetadata
    {
        /// <summary>
        /// Codes follow declaration order, and the constructor does not check that they are
        /// distinct. A new entry must be given an unused code by hand.
        /// </summary>
        public static readonly MessageMetadata AnErrorOccurredWhilePerformingAnalysis = new MessageMetadata(1001, LogLevel.Error, "An error occurred while performing analysis.");
        public static readonly MessageMetadata CannotChangeFileAttribute = new MessageMetadata(1002, LogLevel.Error, "Cannot change the attributes of the staged file '{0}'.");
        public static readonly MessageMetadata CannotCreateFeedStageDirectory = new MessageMetadata(1003, LogLevel.Error, "Cannot create the staging directory of the package installer or repository: {0}");
        public static readonly MessageMetadata CannotCreatePackageStagingDirectory = new MessageMetadata(1004, LogLevel.Error, "Cannot create the package staging directory '{0}'.");
        /// <summary>
        /// This is a warning about missing referenced packages. The error
        /// ReferencesToMissingPackages covers packages that are neither in the solution nor
        /// installed.
        /// </summary>
        public static readonly MessageMetadata CannotFindPackageDependency = new MessageMetadata(1005, LogLevel.Warning, "Some packages reference packages that could not be found.");
        public static readonly MessageMetadata DisconnectedItemsFound = new MessageMetadata(1006, LogLevel.Warning, "Some package items are not connected to a source item.");
        public static readonly MessageMetadata DiscoveryExclusionRegexFailed = new MessageMetadata(1007, LogLevel.Warning, "The discovery exclusion '{0}' is not a valid pattern and was ignored.");
        /// <summary>
        /// The single placeholder takes a count. With 3, the text reads "Discovery could not find 3
        /// dependencies."
        /// </summary>
        public static readonly MessageMetadata DiscoveryMissingDependencies = new MessageMetadata(1008, LogLevel.Warning, "Discovery could not find {0} dependencies.");
        /// <summary>
        /// Two placeholders, in order: the package item, then what holds it. For example, 'a.dll'
        /// and 'Pkg' give "The package item 'a.dll' in 'Pkg' has invalid property values."
        /// </summary>
        public static readonly MessageMetadata DistributionItemHasInvalidPropertyValues = new MessageMetadata(1009, LogLevel.Error, "The package item '{0}' in '{1}' has invalid property values.");
        public static readonly MessageMetadata ErrorOccurredInSupportComponent = new MessageMetadata(1010, LogLevel.Error, "An error occurred in the {0} support component.");
        public static readonly MessageMetadata ErrorOccurredWhileCleaningOutputDirectory = new MessageMetadata(1011, LogLevel.Error, "An error occurred while cleaning the output directory: {0}");
        public static readonly MessageMetadata ErrorOccurredWhileDiscoveringDependencies = new MessageMetadata(1012, LogLevel.Error, "An error occurred while discovering dependencies: {0}");
        public static readonly MessageMetadata ExtensionHandledByMultipleSupportPackages = new MessageMetadata(1013, LogLevel.Warning, "Some file extensions are handled by more than one support component. Only the first one is used.");
        public static readonly MessageMetadata FeedPackagesBuildUnsuccessful = new MessageMetadata(1014, LogLevel.Warning, "The most recent build of the following packages in '{0}' was unsuccessful.");
        public static readonly MessageMetadata FeedPackagesNeverBuilt = new MessageMetadata(1015, LogLevel.Error, "The following packages in '{0}' have never been built.");
        public static readonly MessageMetadata FileIOErrorDuringConstruct = new MessageMetadata(1016, LogLevel.Error, "A file error occurred while writing the package control files.");
        public static readonly MessageMetadata FilesFailedToCopy = new MessageMetadata(1017, LogLevel.Error, "{0} files failed to copy to the staging directory.");
        public static readonly MessageMetadata InternalLogFileOpenFailed = new MessageMetadata(1018, LogLevel.Warning, "Cannot open the internal log file '{0}'.");
        /// <summary>
        /// One of the two entries that pass the optional reason and solution arguments. The reason
        /// explains the cause and the solution tells the user what to do.
        /// </summary>
        public static readonly MessageMetadata NIPackageManagerIsInUse = new MessageMetadata(1019, LogLevel.Error, "The package manager is in use.",
            "Another application is using the package manager.", "Close the other application and try again.");
        public static readonly MessageMetadata NIPackageManagerIsNotInstalled = new MessageMetadata(1020, LogLevel.Error, "The package manager is not installed.");
        /// <summary>
        /// The other entry with a reason and a solution. Its message, unlike 1020, covers an
        /// installed package manager that could not start a session.
        /// </summary>
        public static readonly MessageMetadata NIPackageManagerStartupFailed = new MessageMetadata(1021, LogLevel.Error, "The package manager failed to start.",
            "The package manager could not start a session.", "Restart the application and try again.");
        public static readonly MessageMetadata PackageInstallerOrRepositoryValidationErrorsFound = new MessageMetadata(1022, LogLevel.Error, "The package installer or repository '{0}' has validation errors.");
        public static readonly MessageMetadata PackageRelationshipValidationErrorsFound = new MessageMetadata(1023, LogLevel.Error, "The package relationship '{0}' of '{1}' has validation errors.");
        public static readonly MessageMetadata PackageValidationErrorsFound = new MessageMetadata(1024, LogLevel.Error, "The package '{0}' has validation errors.");
        /// <summary>
        /// This text has no placeholders, so it reads the same whatever parameters are logged with
        /// it.
        /// </summary>
        public static readonly MessageMetadata PackageWithNoFiles = new MessageMetadata(1025, LogLevel.Error, "The package has no files.");
        public static readonly MessageMetadata PluginAnalysisFailure = new MessageMetadata(1026, LogLevel.Error, "{0} support failed to provide its analysis rules.");
        public static readonly MessageMetadata PluginCannotGetBuildSummary = new MessageMetadata(1027, LogLevel.Warning, "{0} support failed to provide its build summary.");
        public static readonly MessageMetadata PluginCannotGetDefaultCompanyExclusions = new MessageMetadata(1028, LogLevel.Warning, "{0} support failed to provide its default company and product exclusions.");
        public static readonly MessageMetadata PluginCannotGetDefaultPath = new MessageMetadata(1029, LogLevel.Warning, "{0} support failed to provide its default path exclusions.");
        public static readonly MessageMetadata PluginCannotGetDefaultProtectedDirectories = new MessageMetadata(1030, LogLevel.Warning, "{0} support failed to provide its default protected directories.");
        public static readonly MessageMetadata PluginDiscoverFailed = new MessageMetadata(1031, LogLevel.Warning, "{0} support failed during discovery. The built package may not contain all dependencies.");
        /// <summary>
        /// The format text comes from PublicStrings.DiscoverFailed in the engine rather than from a
        /// literal. Its placeholders are whatever that string defines.
        /// </summary>
        public static readonly MessageMetadata PluginDiscoverForFileFailed = new MessageMetadata(1032, LogLevel.Warning, Engine.PublicStrings.DiscoverFailed);
        public static readonly MessageMetadata PluginStagingFailed = new MessageMetadata(1033, LogLevel.Error, "{0} support failed during staging.");
        public static readonly MessageMetadata ProductSupportFailed = new MessageMetadata(1034, LogLevel.Error, "{0} support failed and has been disabled.");
        public static readonly MessageMetadata ReferencesToMissingPackages = new MessageMetadata(1035, LogLevel.Error, "Some packages reference packages that could not be found in the solution and are not installed.");
        public static readonly MessageMetadata SolutionLogFileOpenFailed = new MessageMetadata(1036, LogLevel.Warning, "Cannot open the solution log file '{0}'.");
        public static readonly MessageMetadata UnableToDeleteDirectory = new MessageMetadata(1037, LogLevel.Error, "Unable to delete the directory '{0}'.");
        public static readonly MessageMetadata UnableToDeleteFile = new MessageMetadata(1038, LogLevel.Error, "Unable to delete the file '{0}'.");
        /// <summary>
        /// The only Internal-level entry, so it is the one entry here not reported as an error,
        /// warning or info.
        /// </summary>
        public static readonly MessageMetadata UnexpectedException = new MessageMetadata(1039, LogLevel.Internal, "An unexpected exception occurred.");

        /// <summary>
        /// Private, so only the static fields above create instances. Reason and solution default
        /// to null when omitted.
        /// </summary>
        private MessageMetadata(int messageCode, LogLevel level, string message, string reason = null, string solution = null)
        {
            MessageCode = messageCode;
            Level = level;
            Message = message;
            Reason = reason;
            Solution = solution;
        }

        /// <summary>
        /// Distinct per entry as declared, from 1001 to 1039.
        /// </summary>
        public int MessageCode { get; }

        public LogLevel Level { get; }

        public string Message { get; }

        /// <summary>
        /// Null except for the two package manager entries that pass a reason.
        /// </summary>
        public string Reason { get; }

        /// <summary>
        /// Null except for the same two entries, which pair each reason with an action for the
        /// user.
        /// </summary>
        public string Solution { get; }
    }
}
