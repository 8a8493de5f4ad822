/*
 * Builds a package distribution through the shared distribution build pipeline, adding
 * relationship analysis, removal of a previously built package file, and construction of the
 * package archive. Construction writes a sorted control file into the stage's control directory,
 * writes an instructions file into the data directory when custom executes or shortcut items
 * exist, and writes a debian-binary marker in the stage root. It then hands the stage directory to
 * the package manager wrapper, which packs it into the output directory. File I/O failures and
 * packing failures are logged as user messages and rethrown as HandledException, so the build
 * stops at the first error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Strategy object for building an IPackage
    /// </summary>
    public class PackageBuildStrategy : DistributionBuildStrategy<IPackage>, IPackageBuildStrategy
    {
        /// <summary>
        /// Performs the pack step; only its pack call is used by this class.
        /// </summary>
        private readonly IPackageManagerWrapper<IPackage, IFeed> _packageManagerWrapper;
        /// <summary>
        /// Runs the rules from GetPackageRelationshipAnalysisRules against each relationship of the
        /// package during AnalyzeAsync.
        /// </summary>
        private readonly IAnalyzer<IPackageRelationship> _packageRelationshipAnalyzer;
        /// <summary>
        /// Supplies the instructions file object that GenerateInstructionsFile fills and
        /// serializes.
        /// </summary>
        private readonly Func<IInstructionsFile> _instructionsFileFactory;

        /// <summary>
        /// Name of the control file
        /// </summary>
        public static readonly string ControlFileName = "control";

        /// <summary>
        /// Constructor for dependency injection
        /// </summary>
        /// <param name="fileSystemAccessor"></param>
        /// <param name="logger"></param>
        /// <param name="stager"></param>
        /// <param name="directoryManager"></param>
        /// <param name="packageManagerWrapper"></param>
        /// <param name="instructionsFileFactory"></param>
        /// <param name="packageAnalyzer"></param>
        /// <param name="distributionItemAnalyzer"></param>
        /// <param name="packageRelationshipAnalyzer"></param>
        /// <param name="pluginManager"></param>
        public PackageBuildStrategy(
            IFileSystemAccessor fileSystemAccessor, 
            ILogger logger,
            IDistributionStager stager,
            IDirectoryManager directoryManager,
            IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper,
            Func<IInstructionsFile> instructionsFileFactory,
            IAnalyzer<IPackage> packageAnalyzer,
            IAnalyzer<IDistributionItem> distributionItemAnalyzer,
            IAnalyzer<IPackageRelationship> packageRelationshipAnalyzer,
            IPluginManager pluginManager
        ) : base(
            fileSystemAccessor,
            logger,
            stager,
            directoryManager,
            packageAnalyzer,
            distributionItemAnalyzer,
            pluginManager
            )
        {
            _packageManagerWrapper = packageManagerWrapper;
            _instructionsFileFactory = instructionsFileFactory;
            _packageRelationshipAnalyzer = packageRelationshipAnalyzer;
            // A method group is handed over rather than a list, and the method is an iterator, so
            // each time the analyzer enumerates the rules it gets new rule instances.
            _packageRelationshipAnalyzer.Initialize(GetPackageRelationshipAnalysisRules);
        }

        /// <summary>
        /// Analyzes an IPackage
        /// </summary>
        /// <param name="package"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override async Task AnalyzeAsync(IPackage package, CancellationToken token)
        {
            // The base distribution-level and item-level analysis is awaited first, so
            // relationship rules always run after the base rules on the same package.
            await base.AnalyzeAsync(package, token);

            await Task.Run(() => 
            {
                foreach (IPackageRelationship packageRelationship in package.PackageRelationships)
                {
                    // Checked before every relationship, so a cancelled build stops between
                    // relationships. The token given to Task.Run only keeps the delegate from
                    // starting.
                    token.ThrowIfCancellationRequested();
                    _packageRelationshipAnalyzer.Analyze(packageRelationship, token);
                }
            }, token);
        }

        /// <summary>
        /// Gets the analysis rules specific to this type of build
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<IAnalysisRule<IPackageRelationship>> GetPackageRelationshipAnalysisRules()
        {
            // Packages currently have a single relationship rule; further rules would be added as
            // extra yield statements.
            yield return new CheckPackageRelationshipForValidationErrors();
        }

        /// <summary>
        /// Cleans an IPackage
        /// </summary>
        /// <param name="package"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override async Task CleanAsync(IPackage package, CancellationToken token)
        {
            await Task.Run(() =>
            {
                // Declared outside the try so the catch can put the path into the logged message.
                var packageFile = string.Empty;
                // check for nipkg file, if found delete
                try
                {
                    var packageFileName = package.FileName;
                    var outputDirectoryFullPath = DirectoryManager.GetOutputDirectoryFullPath(package);
                    packageFile = FileSystemAccessor.PathCombine(outputDirectoryFullPath, packageFileName);
                    if (FileSystemAccessor.FileExists(packageFile))
                    {
                        // A read-only file would make the delete fail, so the attribute is cleared
                        // first.
                        FileSystemAccessor.ClearFileAttributes(packageFile, System.IO.FileAttributes.ReadOnly);
                        FileSystemAccessor.DeleteFile(packageFile);
                    }
                }
                catch (Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // The file path is the message argument. The HandledException that follows
                    // ends CleanAsync before base.CleanAsync, so base cleanup is skipped when the
                    // package file cannot be removed.
                    Logger.LogUserMessageForException(MessageMetadata.UnableToDeleteFile, Operation.Clean, Duration.Stateful, ex, null, new object[]{packageFile});
                    // Package builds can be very expensive so it's best to bail early on the first error
                    throw new HandledException($"Break build: {MessageMetadata.UnableToDeleteFile.Message}", ex);
                }
            }, token);

            // Base cleanup runs only after the package file step finished without error.
            await base.CleanAsync(package, token);
        }

        /// <summary>
        /// Constructs an IPackage
        /// </summary>
        /// <param name="distribution"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        protected override async Task ConstructAsync(IPackage distribution, CancellationToken token)
        {
            // The packed file goes to the output directory, while the control and data directories
            // sit under the stage directory that the pack step reads.
            var nipkgOutputDirPath = DirectoryManager.GetOutputDirectoryFullPath(distribution);
            var stagingDirPath = DirectoryManager.GetStageDirectoryFullPath(distribution);
            var controlDirPath = DirectoryManager.GetStageControlDirectoryFullPath(distribution);
            var dataDirPath = DirectoryManager.GetStageDataDirectoryFullPath(distribution);

            token.ThrowIfCancellationRequested();

            try
            {
                FileSystemAccessor.CreateDirectory(controlDirPath);

                // Creating generated files needed for special actions
                GenerateControlFile(distribution, controlDirPath);
                // The instructions file is written only when the package has custom executes or
                // shortcut items. For example, a package with neither gets no instructions file,
                // and its data directory is not created here.
                if (distribution.CustomExecutes.Any() || distribution.DistributionItems.OfType<IDistributionShortcutItem>().Any())
                {
                    GenerateInstructionsFile(distribution, dataDirPath);
                }

                // .deb archive required file signaling version of .deb required.
                using (var sw = FileSystemAccessor.GetFileStreamWriter(FileSystemAccessor.PathCombine(stagingDirPath, "debian-binary"), false))
                {
                    // The .deb format expects this file to hold the archive format version, 2.0.
                    FileSystemAccessor.WriteLine(sw, "2.0");
                }
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                // Only I/O failures from writing the generated files are caught here; other
                // exception types propagate unchanged.
                Logger.LogUserMessageForException(MessageMetadata.FileIOErrorDuringConstruct, Operation.Pack, Duration.Stateful, ex);
                throw new HandledException($"Break build: {MessageMetadata.FileIOErrorDuringConstruct.Message}", ex);
            }

            try
            {
                // Packing starts only after every generated file exists in the stage.
                await _packageManagerWrapper.PackPackageAsync(distribution, stagingDirPath, nipkgOutputDirPath, token);
            }
            catch (DetailedException exDetailed)
            {
                // DetailedException from packing is logged with the package name and converted to
                // HandledException; other exception types from the wrapper propagate unchanged.
                Logger.LogDetailedException(exDetailed, Operation.Pack, Duration.Stateful, distribution.Name);
                throw new HandledException($"Break build: {exDetailed.MessageMetadata.Message}", exDetailed);
            }
        }

        /// <summary>
        /// Generate the control file using package data.
        /// </summary>
        private void GenerateControlFile(IPackage package, string controlDir)
        {
            // These three fields are written whatever their values. The optional fields below are
            // appended only when their conditions hold, and the order of the Add calls does not
            // matter because the list is sorted before it is written.
            var controlLines = new List<string>
            {
                // the given values must always be there
                $"Package: {package.PackageName}",
                $"Version: {package.Version}",
                $"Architecture: {package.Architecture}"
            };

            var maintainerName = package.MaintainerName;
            var maintainerEmail = package.MaintainerEmail;
            // Both parts are needed: for example, a name with an empty email produces no
            // Maintainer line at all.
            if (!string.IsNullOrEmpty(maintainerName) && !string.IsNullOrEmpty(maintainerEmail))
            {
                controlLines.Add($"Maintainer: {maintainerName} <{maintainerEmail}>");
            }

            if (!string.IsNullOrEmpty(package.Homepage))
            {
                controlLines.Add($"Homepage: {package.Homepage}");
            }

            if (package.IsDisplayVersionSet)
            {
                controlLines.Add($"XB-DisplayVersion: {package.DisplayVersion}");
            }

            if (!string.IsNullOrEmpty(package.DisplayName))
            {
                controlLines.Add($"XB-DisplayName: {package.DisplayName}");
            }

            var description = package.GetDescriptionForControlFile();
            controlLines.Add($"Description: {description}");

            // A package in the Infrastructure section gets the False value; any other section
            // gives True.
            var userVisible = ToPackageBool(!package.HasSection(PackageSectionValue.Infrastructure));
            controlLines.Add($"XB-UserVisible: {userVisible}");

            var releaseNotes = package.GetReleaseNotesForControlFile();
            // Release notes that are empty or only whitespace are left out, whereas Description is
            // written even when empty.
            if (!string.IsNullOrWhiteSpace(releaseNotes))
            {
                controlLines.Add($"XB-ReleaseNotes: {releaseNotes}");
            }

            // add section field
            controlLines.Add($"Section: {package.Section}");

            // Should be set to "nipkg" since instructions file is added during build
            controlLines.Add($"Built-Using: nipkg");

            // NIPM needs this to be set to run Custom Actions
            controlLines.Add("XB-Plugin: file");

            // Indicates if shows up in projects.
            controlLines.Add($"XB-VisibleForRuntimeDeployment: {ToPackageBool(package.Runtime)}");

            // Indicates if it is to be displayed in the software store.
            controlLines.Add($"XB-StoreProduct: {ToPackageBool(package.StoreProduct)}");

            // Relationship fields are added before sorting, so they are ordered together with all
            // the other fields.
            WriteDependencySectionForNipmControlFile(package.PackageRelationships, controlLines);

            // List<string>.Sort uses the default string comparison, so the fields come out ordered
            // by their line text, e.g. Architecture, then Built-Using, then Description.
            controlLines.Sort();

            using (var sw = FileSystemAccessor.GetFileStreamWriter(FileSystemAccessor.PathCombine(controlDir, ControlFileName), false))
            {
                // Lines are joined with the platform newline, and no newline follows the last
                // line.
                sw.Write(string.Join(Environment.NewLine, controlLines));
            }
        }

        private static string ToPackageBool(bool value)
        {
            // Every boolean control field goes through these PackageBoolValue constants.
            return value ? PackageBoolValue.True : PackageBoolValue.False;
        }

        /// <summary>
        /// Generate the instructions file in the data directory.
        /// </summary>
        private void GenerateInstructionsFile(IPackage package, string dataDir)
        {

            // The data directory may not exist yet, so it is created before the file is opened.
            FileSystemAccessor.CreateDirectory(dataDir);

            using (var sw = FileSystemAccessor.GetFileStreamWriter(FileSystemAccessor.PathCombine(dataDir, "instructions"), false))
            {
                // Only the custom executes and shortcut items are set on the instructions object;
                // its ToInstructionsFile text is written unchanged.
                var instructionsFile = _instructionsFileFactory();

                instructionsFile.CustomExecutes = package.CustomExecutes;
                instructionsFile.DistributionShortcutItems = package.DistributionItems.OfType<IDistributionShortcutItem>();

                var text = instructionsFile.ToInstructionsFile();
                sw.Write(text);
            }
        }

        private static void WriteDependencySectionForNipmControlFile(IEnumerable<IPackageRelationship> dependencies, List<string> controlLines)
        {
            // every grouping of the same relation type will have the correct header
            // need to group by relation to grab the relation type
            var groupedDependencies = dependencies.GroupBy(pr => pr.Relation);
            foreach (var groupedDependency in groupedDependencies)
            {
                // header
                var relationshipString = groupedDependency.Key.ToString();
                // Example: relationships A and B sharing one Relation value and C with another
                // give two lines, "<first relation>: A, B" and "<second relation>: C". Each entry
                // is rendered by the relationship's own ToString.
                var relationshipRelatedPackages = string.Join(", ", groupedDependency.Select(d => d.ToString()));
                controlLines.Add($"{relationshipString}: {relationshipRelatedPackages}");
            }
        }
    }
}
