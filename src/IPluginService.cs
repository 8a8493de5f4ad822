using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    using NationalInstruments.PackageBuilder.Engine.Models;

    /// <summary>
    /// The plug-in service provides an abstraction on top of specific discovery plug-ins.
    /// </summary>
    public interface IPluginService : IDisposable
    {
        /// <summary>
        /// Provides a list of all available plugins.
        /// </summary>
        List<IPlugin> Plugins { get; }

        /// <summary>
        /// Determines if an associated plugin exists for the given path and is capable of discovering dependencies.
        /// </summary>
        /// <param name="path">Path to determine if there is an associated plugin.</param>
        /// <returns>True if there is associated plugin, false otherwise.</returns>
        bool HasPlugin(string path);

        /// <summary>
        /// Gets all of the plugin and framework command line parameters.
        /// </summary>
        /// <param name="commandLineParameters">Provides all the command line parameters that are obtainable from the plugins.</param>
        void GetCommandLineParameters(List<CommandLineParameter> commandLineParameters);

        /// <summary>
        /// Executes all of the plugins before any discovery occurs.
        /// </summary>
        void PreDiscovery(CancellationToken token);

        /// <summary>
        /// Executes all of the plugins after any discovery occurs.
        /// </summary>
        void PostDiscovery(CancellationToken token);

        /// <summary>
        /// Determines if the given path is supported by an initialized plugin.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>True if the plugin is supported, false otherwise.</returns>
        bool IsFileSupportedByInitializedPlugin(string path);

        /// <summary>
        /// Determines if the given path is supported by any associated plugin.
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>True if the file is in the scope of the configured plugins, false otherwise.</returns>
        bool IsFileSupportedByAnyPlugin(string path);

        /// <summary>
        /// Determines if the given path is discoverable by any plugin.
        /// </summary>
        /// <param name="path">The path to determine discoverability.</param>
        /// <param name="details">The details of why it is discoverable or not.</param>
        /// <returns>True if the path is discoverable by any plugin, false otherwise.</returns>
        bool IsFileDiscoverable(string path, out string details);

        /// <summary>
        /// Discovers all dependencies based off an associated plugin.
        /// </summary>
        /// <param name="path">The path to associate discovering dependencies based off a plugin.</param>
        /// <param name="sourceItemCreator">Creates a source item given an absolute file path.</param>
        /// <param name="token">cancellation token</param>
        /// <param name="dependencies">The discovered dependencies as a source item.</param>
        bool DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem dependencies);

        /// <summary>
        /// Gets the default protected directories that the OS manages.
        /// </summary>
        /// <returns>The collection of protected directories.</returns>
        IEnumerable<string> GetDefaultProtectedDirectories();

        /// <summary>
        /// Gets the default path exclusions that the plugins provide.
        /// </summary>
        /// <returns>The list of given excluded paths.</returns>
        IEnumerable<string> GetDefaultPathExclusions();

        /// <summary>
        /// Gets the default company product exclusions that the plugins provide.
        /// </summary>
        /// <returns>The collection given company product exclusions.</returns>
        IEnumerable<CompanyProduct> GetDefaultCompanyProductExclusions();

        /// <summary>
        /// Provides solution state information (e.g. warnings, errors, etc.) to the UI post-discovery.
        /// </summary>
        /// <returns>A readonly list of LogEntryPayload.</returns>
        IEnumerable<LogEntryPayload> GetBuildSummary();
        
        /// <summary>
        /// Gets a copy of this plug-in service's solution configuration options.
        /// </summary>
        /// <param name="configurationOptions">The copy of solution configuration options.</param>
        void GetCopyOfPluginSolutionConfigurationOptions(out List<IConfigurationOption> configurationOptions);

        /// <summary>
        /// Gets a copy of this plug-in service's distribution configuration options.
        /// </summary>
        /// <param name="configurationOptions">The copy of distribution configuration options.</param>
        void GetCopyOfPluginDistributionConfigurationOptions(out List<IConfigurationOption> configurationOptions);

        /// <summary>
        /// Gets a copy of this plug-in service's distribution item configuration options.
        /// </summary>
        /// <param name="configurationOptions">The copy of distribution item configuration options.</param>
        void GetCopyOfPluginDistributionItemConfigurationOptions(out List<IConfigurationOption> configurationOptions);

        /// <summary>
        /// Gets a copy of this plug-in service's source item configuration options.
        /// </summary>
        /// <param name="configurationOptions">The copy of source item configuration options.</param>
        void GetCopyOfPluginSourceItemConfigurationOptions(out List<IConfigurationOption> configurationOptions);
     
        /// <summary>
        /// Executes a "pre-stage" action for all of the plugins that are configured for the distribution group.
        /// </summary>
        /// <param name="distributionGroup">The distribution to perform this prestage action.</param>
        /// <param name="token">cancellation token.</param>
        void PreStage(IDistributionGroup distributionGroup, CancellationToken token);

        /// <summary>
        /// Executes a "post-stage" action for all of the plugins that are configured for the distribution group.
        /// </summary>
        /// <param name="distributionGroup">The distribution to perform this poststage action.</param>
        /// <param name="stageDirectoryFullPath">Directory where the distribution group files were staged.</param>
        /// <param name="token">cancellation token.</param>
        void PostStage(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token);

        /// <summary>
        /// Gets analysis rules from the plugin service.
        /// </summary>
        /// <returns>A list of analysis rules.</returns>
        IEnumerable<IAnalysisRule<IDistributionGroup>> GetAnalysisRules();

        /// <summary>
        /// Raises the plugin options changed event when the configuration options are changed.
        /// </summary>
        /// <param name="options">The plugin configuration options changed.</param>
        void RaisePluginOptionsChanged(IConfigurationOption options);
        
        /// <summary>
        /// Method for raising the DistributionNameChanged event
        /// </summary>
        /// <param name="solution">The current solution</param>
        /// <param name="oldDistributionName">orginal distribution name</param>
        /// <param name="newDistributionName">new distribution name</param>
        void RaiseDistributionNameChanged(ISolution solution, string oldDistributionName, string newDistributionName);

        /// <summary>
        /// Method for raising the ArchitectureChanged event
        /// </summary>
        /// <param name="solution">The current solution</param>
        /// <param name="package">The package whose target architecture changed.</param>
        /// <param name="requiredMoves">Required moves of source items.</param>
        void RaiseArchitectureChanged(ISolution solution, IPackage package, IEnumerable<IRequiredTargetMove> requiredMoves);
    }
}
