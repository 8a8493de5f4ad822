/*
 * Holds general user-facing message text and maps a property of a model type to its display label.
 * PropertyNames groups labels into nested classes named after a type plus "Strings", with one
 * constant per property name. PropertyNames.GetLocalizedString passes those nested classes to
 * PropertyStringLookup, which searches the type's own class first and then its base types up the
 * chain. It returns the first matching constant, or an empty string if none matches. Many of the
 * messages are format strings whose numbered placeholders are filled positionally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static partial class PublicStrings
    {
        #region Miscellaneous
        /// <summary>
        /// These are the default values for a new package's company, product, version and
        /// maintainer email. The version uses the four-part form named in
        /// ValidationErrorInvalidVersion.
        /// </summary>
        public const string PackageDefaultCompanyName = "MyCompany";
        public const string PackageDefaultProductName = "MyProduct";
        public const string PackageDefaultVersion = "1.0.0.0";
        public const string PackageDefaultMaintainerEmail = "email@mycompany.com";
        public const string NoPluginFound = "No support found for: '{0}'";
        /// <summary>
        /// AddedInputFile and CannotAddDuplicateDirectories end with a colon and a space, so a path
        /// can be appended directly.
        /// </summary>
        public const string AddedInputFile = "Added input file: ";
        public const string ObnenoTitle = "NI Package Builder";
        public const string CannotAddDuplicateDirectories = "Cannot add directory. The directory is already in use: ";
        public const string NewSolutionName = "New Solution";
        public const string SolutionSaved  = "Solution saved: {0}";
        public const string NewSolutionCreated = "New solution created: {0}";
        public const string SolutionOpened = "Solution opened: {0}";
        public const string SolutionOpenFailedCli = "The application is exiting since the solution could not be opened";
        public const string NoSolutionOpen = "No solution opened upon which to perform an action";
        public const string SolutionClosed = "Solution closed: {0} ";
        public const string SolutionLogFileOpened = "Solution log file opened: {0}";
        public const string SolutionLogFileClosed = "Solution log file closed: {0}";
        /// <summary>
        /// These are labels for each action. Deploy and Solution display as "Build Installers &amp;
        /// Repositories" and "Build Solution", not as their member names.
        /// </summary>
        public const string Discover = "Discover";
        public const string Analyze = "Analyze";
        public const string Clean = "Clean";
        public const string Stage = "Stage";
        public const string Pack = "Pack";
        public const string Build = "Build";
        public const string BuildPackages = "Build Packages";
        public const string Deploy = "Build Installers & Repositories";
        public const string Solution = "Build Solution";
        public const string DiscoverFailed = "{0}: discover failed. The built package may not contain all dependencies.";
        /// <summary>
        /// Status words come in a lower-case set here and a capitalized set starting at Failed.
        /// </summary>
        public const string StartedLower = "started";
        public const string Successful = "successful";
        public const string FailedLower = "failed";
        public const string CanceledByUser = "canceled by user";
        public const string SystemSummary = "System summary";
        public const string Failed = "Failed";
        public const string Canceled = "Canceled";
        public const string Succeeded = "Succeeded";
        public const string Started = "Started";
        public const string WaitingForSynchronization = "Waiting for synchronization with another instance of Package Builder...";
        public const string WaitingForSynchronizationTryRestartingObneno = "...if there are no other instances of Package Builder running, try closing this instance and restart Package Builder.";
        /// <summary>
        /// For example, formatting BuildCanceledWaitingForSynchronization with
        /// CanceledWaitingForSynchronizationReasonTimeout gives "Build canceled: timed out waiting
        /// for synchronization with another instance of Package Builder."
        /// </summary>
        public const string DiscoverCanceledWaitingForSynchronization = "Discover canceled: {0}.";
        public const string BuildCanceledWaitingForSynchronization = "Build canceled: {0}.";
        public const string CanceledWaitingForSynchronizationReasonUser = "user canceled while waiting for synchronization with another instance of Package Builder";
        public const string CanceledWaitingForSynchronizationReasonTimeout = "timed out waiting for synchronization with another instance of Package Builder";
        public const string CannotFindNonRequiredPackage = "Could not find an installed copy of '{0}'.";
        public const string ApplicationCrashed = "The application crashed with an unhandled exception.";
        public const string UnknownException = "The exception information was unavailable.";
        /// <summary>
        /// {0} is followed by a period and two spaces before the closing sentence.
        /// </summary>
        public const string StartInternalLoggingUnexpectedError = "An unexpected error occurred starting Package Builder: {0}.  This application will now close.";

        /// <summary>
        /// Each nested class is named after a model type plus "Strings" and holds one constant per
        /// property name. Lookup depends on both names matching exactly, so renaming either side
        /// makes the lookup return an empty label.
        /// </summary>
        public static class PropertyNames
        {
            /// <summary>
            /// Collects every public nested class of PropertyNames on each call and searches them.
            /// For example, a type named SystemLinkFeed with property "OutputDirectory" matches
            /// SystemLinkFeedStrings and returns "Host address".
            /// </summary>
            public static string GetLocalizedString(Type objectType, string propertyName)
            {
                Type[] allNestedTypes = typeof(PropertyNames).GetNestedTypes();
                return PropertyStringLookup.GetLocalizedString(objectType, propertyName, allNestedTypes);
            }

            public static class DistributionDirectoryItemStrings
            {
                public const string Name = "Name";
                public const string DestinationPath = "Destination path";
            }

            public static class DistributionFileItemStrings
            {
                public const string SourceAbsolutePath = "Source path";
                public const string ActiveXServer = "Register as ActiveX server";
                public const string InstallToGac = "Install to .NET GAC";
                public const string ProcessDuringStaging = "Process during staging";
            }

            public static class DistributionItemStrings
            {
                public const string Name = "Name";
                public const string DestinationRelativePath = "Destination path";
            }

            public static class DistributionShortcutItemStrings
            {
                public const string TargetPath = "Target path";
            }

            public static class DistributionStrings
            {
                public const string Name = "Name";
                public const string OutputDirectory = "Output directory";
            }

            public static class FeedStrings
            {
                public const string Name = "Name";
                public const string OutputDirectory = "Output directory";
            }

            public static class PackageInstallerStrings
            {
                public const string Description = "Description";
                public const string IncludeCertificates = "Include NI certificates package";
            }

            public static class PackageRelationshipStrings
            {
                public const string Name = "Name";
                public const string PackageName = "Package name";
                public const string Relation = "Relationship";
                public const string Constraint = "Constraint";
                public const string VersionType = "Version type";
                public const string Version = "Version";
            }

            /// <summary>
            /// The same property name can have different labels in different classes. "Name" reads
            /// "Display name" here but "Name" under ProductStrings or FeedStrings.
            /// </summary>
            public static class PackageStrings
            {
                public const string Name = "Display name";
                public const string PackageName = "Package name";
                public const string Section = "Category";
                public const string Version = "Version (next build)";
                public const string DisplayVersion = "Display version";
                public const string AutoIncrementVersion = "Version field to increment";
                public const string MaintainerName = "Maintainer";
                public const string MaintainerEmail = "Contact email";
                public const string Homepage = "Homepage";
                public const string Architecture = "Supported OS";
                public const string ReadMeTextFile = "Readme file";
                public const string LicenseFile = "License file";
                public const string RequiresImmediateReboot = "Require reboot after installation";
                public const string Synopsis = "Synopsis";
                public const string Description = "Description";
                public const string ReleaseNotes = "Release notes";
                public const string CustomExecutes = "Custom executes";
                public const string Runtime = "Include with runtime deployment packages";
                public const string StoreProduct = "Display in NI Package Manager products";
            }

            public static class ProductStrings
            {
                public const string Name = "Name";
                public const string IncludeNonRequiredRelations = "Include recommended and suggested packages";
            }

            public static class SourceItemStrings
            {
                public const string Name = "Name";
                public const string AbsolutePath = "Source path";
            }

            /// <summary>
            /// For a type named SystemLinkFeed, this class is checked before any base type's class,
            /// so its label overrides a base type's label for the same property.
            /// </summary>
            public static class SystemLinkFeedStrings
            {
                public const string OutputDirectory = "Host address";
            }
        }

        public static class PropertyStringLookup
        {
            /// <summary>
            /// The search order is the type's own Strings class, then its direct base type's, then
            /// every type from objectType up to object in turn. The first class that has a public
            /// field with exactly the property name wins.
            /// </summary>
            public static string GetLocalizedString(Type objectType, string propertyName, Type[] nestedTypes)
            {
                var fieldInfo = GetPropertyField(objectType, propertyName, nestedTypes);
                if (fieldInfo == null)
                {
                    fieldInfo = GetPropertyField(objectType.BaseType, propertyName, nestedTypes);
                }
                if (fieldInfo == null)
                {
                    foreach (Type baseType in GetAllBaseTypes(objectType))
                    {
                        fieldInfo = GetPropertyField(baseType, propertyName, nestedTypes);
                        if (fieldInfo != null)
                            break;
                    }
                }
                // The fields are constants, so GetValue(null) reads them without an instance. When
                // nothing matches anywhere, an empty string is returned.
                return fieldInfo?.GetValue(null).ToString() ?? string.Empty;
            }

            private static FieldInfo GetPropertyField(Type objectType, string propertyName, Type[] nestedTypes)
            {
                // Type.Name excludes the namespace, so types with the same simple name in
                // different namespaces share one class. A generic type keeps its backtick and
                // arity, giving a name such as "List`1Strings".
                string objectTypeLocalizationClassName = $"{objectType.Name}Strings";
                // Both FirstOrDefault and GetField give null when nothing matches. GetField
                // matches names case-sensitively and finds only public fields.
                return nestedTypes.FirstOrDefault(type => type.Name == objectTypeLocalizationClassName)?.GetField(propertyName);
            }

            /// <summary>
            /// Recursively yields the type itself first, then each ancestor up to System.Object. An
            /// interface type has no BaseType, so only the interface itself is yielded.
            /// </summary>
            private static IEnumerable<Type> GetAllBaseTypes(Type type)
            {
                yield return type;
                if (type.BaseType != null)
                {
                    foreach (var baseType in GetAllBaseTypes(type.BaseType))
                    {
                        yield return baseType;
                    }
                }
            }
        }
        #endregion
    }
}
