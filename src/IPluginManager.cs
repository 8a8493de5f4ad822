using System;
using System.Collections.Generic;

using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;
using Dtos = NationalInstruments.PackageBuilder.Engine.Models.Dtos;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Wraps a collection of plugins to answer questions about them collectively.
    /// </summary>
    public interface IPluginManager : IDisposable
    {
        /// <summary>
        /// Only plugins whose Initialize call succeeded.
        /// </summary>
        IEnumerable<IPlugin> InitializedPlugins { get; }

        /// <summary>
        /// Collects the command line parameters of the plugins.
        /// </summary>
        void GetCommandLineParameters(List<CommandLineParameter> commandLineParameters);

        /// <summary>
        /// Provide a mechanism to plug some stuff before the discovery.
        /// </summary>
        void PreDiscovery(CancellationToken token);

        /// <summary>
        /// Provide a mechanism to plug some stuff after the discovery.
        /// </summary>
        void PostDiscovery(CancellationToken token);

        /// <summary>
		/// Determines whether a file is supported by any plugins that have not failed
		/// </summary>
        bool IsFileSupportedByNonFailedPlugin(string path);

        /// <summary>
        /// Determines whether a file is supported by any plugins
        /// </summary>
        bool IsFileSupportedByAnyPlugin(string path);

        /// <summary>
        /// Returns false when the file is known but cannot be discovered, with the reason placed in
        /// details.
        /// </summary>
        bool IsFileDiscoverable(string path, out string details);

        /// <summary>
        /// Routes to the plugin that owns the file at path.
        /// </summary>
        void DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem dependencies);

        /// <summary>
        /// Attempts to fetch file paths that are known to the engine but not specified by a plugin.
        /// </summary>
        IEnumerable<string> GetDefaultProtectedDirectories();

        /// <summary>
        /// Default path exclusions collected from all plugins.
        /// </summary>
        IEnumerable<string> GetDefaultPathExclusions();

        /// <summary>
        /// Default company and product exclusions collected from all plugins.
        /// </summary>
        IEnumerable<CompanyProduct> GetDefaultCompanyProductExclusions();
        
        /// <summary>
        /// Collects the build summaries of the plugins.
        /// </summary>
        IEnumerable<LogEntryPayload> GetBuildSummary();

        /// <summary>
        /// Copy plugin options back
        /// </summary>
        void GetCopyOfPluginSolutionConfigurationOptions(out List<IConfigurationOption> configurationOptions);

        /// <summary>
        /// Each call returns new copies, so callers can modify them without touching plugin state.
        /// </summary>
        void GetCopyOfPluginDistributionConfigurationOptions(out List<IConfigurationOption> configurationOptions);

        void GetCopyOfPluginDistributionItemConfigurationOptions(out List<IConfigurationOption> configurationOptions);

        void GetCopyOfPluginSourceItemConfigurationOptions(out List<IConfigurationOption> configurationOptions);
            
        /// <summary>
        /// Runs every plugin's pre-copy step before staging.
        /// </summary>
        void PreStage(IDistributionGroup distributionGroup, CancellationToken token);

        /// <summary>
        /// Runs every plugin's post-copy step after the stage directory is filled.
        /// </summary>
        void PostStage(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token);

        /// <summary>
        /// Collects all plugin rules that apply to items of type T.
        /// </summary>
        IEnumerable<IAnalysisRule<T>> GetAnalysisRules<T>();

        /// <summary>
        /// This function is called from the engine and dispatch config option changed to all plugins.
        /// </summary>
        /// <param name="options">The config option that is changed. Use the issuer to manage the notification</param>
        void RaisePluginOptionsChanged(IConfigurationOption options);
        /// <summary>
        /// Sends a distribution rename to every plugin.
        /// </summary>
        void RaiseDistributionNameChanged(
            ISolution solution,
            string oldDistributionName,
            string newDistributionName);

        /// <summary>
        /// Sends an architecture change and its target moves to every plugin.
        /// </summary>
        void RaiseArchitectureChanged(
            ISolution solution,
            IPackage package,
            IEnumerable<IRequiredTargetMove> requiredMoves);

        /// <summary>
        /// Decides whether the exception fails the plugin. Returns true if it does, and sets
        /// failureReason for the message to log.
        /// </summary>
        bool HandlePluginExceptionAndFailPluginIfNecessary(Exception ex, IPlugin plugin, out MessageMetadata failureReason);

        /// <summary>
        /// DTO types from all providers, registered once at startup.
        /// </summary>
        IEnumerable<Type> GetDtoTypes();

        /// <summary>
        /// Returns false if no plugin can convert value.
        /// </summary>
        bool TryConvert(ICustomConfigurationOptionValue value, out Dtos.CustomConfigurationOptionValueDto valueDto);

        /// <summary>
        /// Returns false if no plugin can convert valueDto.
        /// </summary>
        bool TryConvert(Dtos.CustomConfigurationOptionValueDto valueDto, out ICustomConfigurationOptionValue value);
    }
}
