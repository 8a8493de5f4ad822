using Autofac;

using System;
using System.Collections.Generic;

using System.Threading;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Describes a plugin's components and methodology in serving up a source root directory to the engine.
    /// </summary>
    public interface IPlugin : IDisposable
    {
        /// <summary>
        /// Query a plugin for its services.
        /// </summary>
        QueryResult<T> QueryService<T>() where T : class;

        /// <summary>
        /// The plugin's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Product name associated with this plugin.
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Extensions this plugin handles.
        /// </summary>
        IEnumerable<string> FileExtensions { get; }

        /// <summary>
        /// Pairs of an extension and a reason, for files that are recognized but cannot be
        /// discovered.
        /// </summary>
        IEnumerable<Tuple<string, string>> FileExtensionsThatAreNotDiscoverable { get; }      

        /// <summary>
        /// Target roots this plugin contributes.
        /// </summary>
        IEnumerable<TargetRootDirectory> TargetRootDirectories { get; }

        /// <summary>
        /// Source roots this plugin contributes.
        /// </summary>
        IEnumerable<RootDirectory> SourceRootDirectories { get; }

        /// <summary>
        /// The engine copies these lists through the manager's GetCopyOf methods, so the plugin's
        /// own lists act as templates.
        /// </summary>
        List<IConfigurationOption> SolutionConfigurationOptions { get; }

        List<IConfigurationOption> DistributionConfigurationOptions { get; }

        List<IConfigurationOption> DistributionItemConfigurationOptions { get; }

        List<IConfigurationOption> SourceItemConfigurationOptions { get; }

        /// <summary>
        /// Seeds for the exclusion defaults.
        /// </summary>
        IEnumerable<string> DefaultPathExclusions { get; }

        IEnumerable<CompanyProduct> DefaultCompanyProductExclusions { get; }

        /// <summary>
        /// Extra command line switches this plugin accepts.
        /// </summary>
        IEnumerable<CommandLineParameter> CommandLineParameters { get; }

        /// <summary>
        /// Called once before any other member except the descriptive properties. It receives the
        /// container and the engine services, including the plugin manager, which is passed in here
        /// rather than injected.
        /// </summary>
        void Initialize(IComponentContext context, ISourceRootDirectoryMapper sourceRootDirectoryMapper, ITargetRootDirectoryMapper targetRootDirectoryMapper,
                        IFileSystemAccessor fileSystemAccessor, ISolutionProvider solutionProvider, ILogger logger, IPluginManager pluginManager);

        /// <summary>
        /// Possibility to plug some code before the discovery step.
        /// </summary>
        void PreDiscovery(CancellationToken token);

        /// <summary>
        /// Possibility to plug some code after the discovery step.
        /// </summary>
        void PostDiscovery(CancellationToken token);

        /// <summary>
        /// Provide a mechanism to discover dependent files for a given input file.
        /// </summary>
        /// <param name="path">Path of an input file</param>
        void DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem sourceItem);

        /// <summary>
        /// A collection of strings indicating information of interest that occurred while parsing the solution.
        /// </summary>
        /// <returns></returns>
        IEnumerable<LogEntryPayload> GetBuildSummary();

        /// <summary>
        /// Directories to protect by default.
        /// </summary>
        IEnumerable<string> GetDefaultProtectedDirectories();
            
        /// <summary>
        /// Rules of mixed item types. The manager filters them by item type.
        /// </summary>
        IEnumerable<IAnalysisRule> GetAnalysisRules();

        /// <summary>
        /// Perform all build behavior that requires the control directory to be open for writing
        /// (i.e. before files are marked as read-only)
        /// </summary>
        void BuildPreCopy(IDistributionGroup distributionGroup, CancellationToken token);

        /// <summary>
        /// Perform all build behavior (after the stage directory has been filled and all files have been marked as read-only)
        /// </summary>
        void BuildPostCopy(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token);

        /// <summary>
        /// Plugin option change is notified to the plugin itself through this function.
        /// This function is triggered by the PluginManager.RaisePluginOptionsChanged methods.
        /// </summary>
        /// <param name="dialogOptionValues">Collections of option values</param>
        void SolutionConfigurationOptionsChanged(IDialogConfigurationOptionValues dialogOptionValues);

        /// <summary>
        /// Lets the plugin rewrite option values that contain a distribution name after a rename.
        /// </summary>
        void UpdateDistributionName(
            IList<IConfigurationOptionValue> optionValues,
            string oldDistributionName,
            string newDistributionName);

        /// <summary>
        /// Applies the target moves caused by a change to the package's architecture to the
        /// plugin's option values.
        /// </summary>
        void UpdateArchitecture(
            IList<IConfigurationOptionValue> optionValues,
            IPackage package,
            IEnumerable<IRequiredTargetMove> requiredMoves);
    }
}
