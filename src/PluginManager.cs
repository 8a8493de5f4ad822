/*
 * Coordinates the plugins held by a composition container. It initializes them lazily on first
 * use, passes most engine requests to each plugin in turn and merges what they return: command
 * line parameters, configuration options, discovery and staging hooks, analysis rules, build
 * summaries and change notifications. File handling and custom value conversion go to the first
 * plugin that matches. A plugin that throws is swapped in the container for a FailedPlugin wrapper
 * by FailPluginIfNecessary, which also logs the error, so the loop goes on with the other plugins.
 * Discovery and staging rethrow cancellation, and a staging failure also stops the build with a
 * HandledException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Models.Dtos;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <inheritdoc />
    public class PluginManager : IPluginManager, IDisposable
    {
        private readonly IComponentContext _context;
        /// <summary>
        /// Holds the live plugin list. FailPlugin swaps entries in it for FailedPlugin wrappers,
        /// and Dispose disposes it.
        /// </summary>
        private readonly IPluginCompositionContainer _pluginCompositionContainer;
        private readonly ILogger _logger;
        private readonly IFileSystemAccessor _fileSystemAccessor;
        private readonly ISourceRootDirectoryMapper _sourceRootDirectoryMapper;
        private readonly ITargetRootDirectoryMapper _targetRootDirectoryMapper;
        private bool _disposed;
        /// <summary>
        /// Becomes true only at the very end of InitializePlugins, after every Initialize call and
        /// the root directory registration. Until then, every call that reaches
        /// EnsurePluginsInitialized runs initialization again.
        /// </summary>
        private bool _pluginsInitialized;
        
        /// <summary>
        /// An interface to the solution configuration.
        /// </summary>
        public ISolutionProvider SolutionProvider { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginManager"/>.
        /// </summary>
        public PluginManager(
            IComponentContext context,
            IPluginCompositionContainer pluginCompositionContainer,
            ILogger logger,
            IFileSystemAccessor fileSystemAccessor,
            ISourceRootDirectoryMapper sourceRootDirectoryMapper,
            ITargetRootDirectoryMapper targetRootDirectoryMapper)
        {
            _context = context;
            _pluginCompositionContainer = pluginCompositionContainer;
            _logger = logger;
            _fileSystemAccessor = fileSystemAccessor;
            _targetRootDirectoryMapper = targetRootDirectoryMapper;
            _sourceRootDirectoryMapper = sourceRootDirectoryMapper;
        }

        /// <inheritdoc />
        /// <remark>
        /// ALWAYS USE ON INSTANCE OF EVERY PLUGIN INITIALIZED
        /// DO NOT CREATE INSTANCES OF YOUR OWN
        /// </remark>
        public IEnumerable<IPlugin> InitializedPlugins
        {
            get
            {
                // The returned sequence is the container's own, so it includes FailedPlugin
                // wrappers for plugins that failed earlier, including any that failed during this
                // initialization.
                EnsurePluginsInitialized();

                return _pluginCompositionContainer.Plugins;
            }
        }

        /// <inheritdoc />
        public void GetCommandLineParameters(List<CommandLineParameter> commandLineParameters)
        {
            // Reads the container directly without initializing, so plugins are asked for
            // parameters before Initialize has run on them.
            foreach (var plugin in _pluginCompositionContainer.Plugins.ToArray())
            {
                var pluginCommandLineParameters = new List<CommandLineParameter>();
                try
                {
                    foreach (var commandLineParameter in plugin.CommandLineParameters)
                    {
                        var originalAction = commandLineParameter.Action;

                        // Each parameter object is changed in place: its action is wrapped so that
                        // running it from the command line first initializes every plugin and then
                        // calls the plugin's own action.
                        commandLineParameter.Action = s =>
                        {
                            EnsurePluginsInitialized();
                            originalAction(s);
                        };

                        pluginCommandLineParameters.Add(commandLineParameter);
                    }
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }

                // This runs after the catch, so if a plugin throws partway through its list, the
                // parameters it yielded before the throw are still added, with their actions
                // already wrapped.
                commandLineParameters.AddRange(pluginCommandLineParameters);
            }
        }

        /// <inheritdoc />
        public void GetCopyOfPluginSolutionConfigurationOptions(out List<IConfigurationOption> configurationOptions)
        {
            // The four option getters share GetConfigurationOptions and differ only in the
            // property name they pass. Each call returns fresh copies, so callers can edit them
            // without touching the plugins' defaults.
            configurationOptions = GetConfigurationOptions(nameof(IPlugin.SolutionConfigurationOptions));
        }

        /// <inheritdoc />
        public void GetCopyOfPluginDistributionConfigurationOptions(out List<IConfigurationOption> configurationOptions)
        {
            configurationOptions = GetConfigurationOptions(nameof(IPlugin.DistributionConfigurationOptions));
        }

        /// <inheritdoc />
        public void GetCopyOfPluginDistributionItemConfigurationOptions(out List<IConfigurationOption> configurationOptions)
        {
            configurationOptions = GetConfigurationOptions(nameof(IPlugin.DistributionItemConfigurationOptions));
        }

        /// <inheritdoc />
        public void GetCopyOfPluginSourceItemConfigurationOptions(out List<IConfigurationOption> configurationOptions)
        {
            configurationOptions = GetConfigurationOptions(nameof(IPlugin.SourceItemConfigurationOptions));
        }

        /// <inheritdoc />
        public void PreDiscovery(CancellationToken token)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    plugin.PreDiscovery(token);
                }
                catch (Exception ex)
                {
                    // Cancellation is rethrown so the discovery run stops. Any other exception
                    // fails only this plugin, and the loop moves on to the next one.
                    if (ex is OperationCanceledException)
                    {
                        throw;
                    }

                    FailPluginIfNecessary(MessageMetadata.PluginDiscoverFailed, plugin, ex, Operation.Discover, Duration.Stateful, plugin.ProductName);
                }
            }
        }

        /// <inheritdoc />
        public void PostDiscovery(CancellationToken token)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    plugin.PostDiscovery(token);
                }
                catch (Exception ex)
                {
                    if (ex is OperationCanceledException)
                    {
                        throw;
                    }

                    FailPluginIfNecessary(MessageMetadata.PluginDiscoverFailed, plugin, ex, Operation.Discover, Duration.Stateful, plugin.ProductName);
                }
            }
        }

        /// <inheritdoc />
        public bool IsFileSupportedByNonFailedPlugin(string path)
        {
            // GetPlugin returns only the first plugin that lists the extension. If that one has
            // been replaced by a FailedPlugin, this returns false even when a later plugin lists
            // the same extension.
            var plugin = GetPlugin(path);
            return plugin != null && !(plugin is FailedPlugin);
        }

        /// <inheritdoc />
        public bool IsFileSupportedByAnyPlugin(string path)
        {
            return GetPlugin(path) != null;
        }

        /// <inheritdoc />
        public bool IsFileDiscoverable(string path, out string details)
        {
            var plugin = GetPlugin(path);

            if (plugin == null)
            {
                // With no plugin for the extension, details carries a user-facing reason. When a
                // plugin is found, details comes from that plugin's not-discoverable list and is
                // null when the file is discoverable.
                details = StringExtensions.FormatUserText(PublicStrings.NoPluginFound, path);
                return false;
            }

            return IsFileDiscoverableByPlugin(plugin, path, out details);
        }

        /// <inheritdoc />
        public void DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem dependencies)
        {
            // Starts as null so that an unsupported file, or a plugin that throws or returns
            // nothing, falls through to the plain item reference at the end.
            dependencies = null;
            var plugin = GetPlugin(path);

            try
            {
                // IsFileDiscoverableByPlugin should be called by the caller
                // Do not call here as it causes IsFileDiscoverableByPlugin to be called twice
                if (plugin != null)
                {
                    plugin.DiscoverDependencies(path, sourceItemCreator, token, out dependencies);
                }
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException)
                {
                    throw;
                }

                FailPluginIfNecessary(MessageMetadata.PluginDiscoverForFileFailed, plugin, ex, Operation.Discover, Duration.Stateful, path);
            }

            if (dependencies == null)
            {
                // The fallback gives every path at least a reference item from the creator, even
                // when no plugin contributed dependencies.
                dependencies = sourceItemCreator.GetOrCreateItemReference(path);
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> GetDefaultProtectedDirectories()
        {
            var result = new List<string>();

            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    result.AddRange(plugin.GetDefaultProtectedDirectories());
                }
                catch (Exception ex)
                {
                    // A failing plugin adds no directories, but the directories from the other
                    // plugins are still returned.
                    FailPluginIfNecessary(MessageMetadata.PluginCannotGetDefaultProtectedDirectories, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<string> GetDefaultPathExclusions()
        {
            var result = new List<string>();

            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    result.AddRange(plugin.DefaultPathExclusions);
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.PluginCannotGetDefaultPath, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<CompanyProduct> GetDefaultCompanyProductExclusions()
        {
            var result = new List<CompanyProduct>();

            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    result.AddRange(plugin.DefaultCompanyProductExclusions);
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.PluginCannotGetDefaultCompanyExclusions, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<LogEntryPayload> GetBuildSummary()
        {
            var result = new List<LogEntryPayload>();

            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    // Build summary failures are logged as stateful build errors. The directory
                    // and exclusion queries above log them as transient with no operation.
                    result.AddRange(plugin.GetBuildSummary());
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.PluginCannotGetBuildSummary, plugin, ex, Operation.Build, Duration.Stateful, plugin.ProductName);
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<IAnalysisRule<T>> GetAnalysisRules<T>()
        {
            var analysisRules = new List<IAnalysisRule<T>>();

            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    // This must be an IAnalysisRule<T> where T can be different than what the plugin manager is enumerating for
                    // GetAnalysisRules<T>() must be called with the correct type to get all of the rules.
                    // If there are ever multiple types of analysis rules (Installer and Build perhaps)
                    // this will cause us to invoke GetAnalysisRules() once per type.
                    analysisRules.AddRange(plugin.GetAnalysisRules().OfType<IAnalysisRule<T>>());
                }
                catch (Exception ex)
                {
                    // Because the rules are filtered with OfType, rules of other generic types are
                    // dropped silently rather than failing the plugin.
                    FailPluginIfNecessary(MessageMetadata.PluginAnalysisFailure, plugin, ex, Operation.Analyze, Duration.Stateful, plugin.ProductName);
                }
            }

            return analysisRules;
        }

        /// <inheritdoc />
        public void PreStage(IDistributionGroup distributionGroup, CancellationToken token)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    plugin.BuildPreCopy(distributionGroup, token);
                }
                catch (Exception ex)
                {
                    if (ex is OperationCanceledException)
                    {
                        throw;
                    }

                    // The plugin is marked failed and logged first. The HandledException then
                    // stops the staging loop, so later plugins do not run. FailPluginIfNecessary
                    // ignores a HandledException, so it is not logged a second time further up.
                    FailPluginIfNecessary(MessageMetadata.PluginStagingFailed, plugin, ex, Operation.Stage, Duration.Stateful, plugin.ProductName);

                    throw new HandledException("Break build: " + MessageMetadata.PluginStagingFailed.Message, ex);
                }
            }
        }

        /// <inheritdoc />
        public void PostStage(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    plugin.BuildPostCopy(distributionGroup, stageDirectoryFullPath, token);
                }
                catch (Exception ex)
                {
                    if (ex is OperationCanceledException)
                    {
                        throw;
                    }

                    // Same as in PreStage: the failure is logged once, then the build is broken
                    // with a HandledException, and the remaining plugins are skipped.
                    FailPluginIfNecessary(MessageMetadata.PluginStagingFailed, plugin, ex, Operation.Stage, Duration.Stateful, plugin.ProductName);

                    throw new HandledException("Break build: " + MessageMetadata.PluginStagingFailed.Message, ex);
                }
            }
        }

        /// <inheritdoc />
        public void RaisePluginOptionsChanged(IConfigurationOption options)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    foreach (var pluginOption in plugin.SolutionConfigurationOptions)
                    {
                        // A plugin hears about a change only when one of its own solution options
                        // has the same definition name as the changed option.
                        if (options.Definition.Name != pluginOption.Definition.Name)
                        {
                            continue;
                        }

                        // Only dialog-style values are forwarded. A matching option carrying any
                        // other value type is ignored.
                        if (options.Value is IDialogConfigurationOptionValues dialogValue)
                        {
                            plugin.SolutionConfigurationOptionsChanged(dialogValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }
        }

        /// <inheritdoc />
        public void RaiseDistributionNameChanged(ISolution solution, string oldDistributionName, string newDistributionName)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    if (plugin.SolutionConfigurationOptions.Any())
                    {
                        // Only the plugin's first solution option is used as the key into the
                        // solution's stored options. Plugins with no solution options, or whose
                        // options the solution does not hold, are not told of the rename.
                        var pluginOptionsName = plugin.SolutionConfigurationOptions.First().Definition.Name;
                        var pluginOptions = solution.PluginConfigurationOptions.FirstOrDefault(co => co.Definition.Name == pluginOptionsName);

                        if (pluginOptions != null)
                        {
                            var dialogValues = (IDialogConfigurationOptionValues)pluginOptions.Value;
                            plugin.UpdateDistributionName(dialogValues.Values, oldDistributionName, newDistributionName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }
        }

        /// <inheritdoc />
        public void RaiseArchitectureChanged(ISolution solution, IPackage package, IEnumerable<IRequiredTargetMove> requiredMoves)
        {
            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    // Unlike the rename notice, every plugin is called here. When no stored
                    // options are found, the plugin receives null values instead of being skipped.
                    var solutionOptions = GetSolutionOptionsForPluginSafe(solution, plugin);
                    var dialogValues = (IDialogConfigurationOptionValues)solutionOptions?.Value;

                    plugin.UpdateArchitecture(dialogValues?.Values, package, requiredMoves);
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }
        }

        /// <summary>
        /// Returns null when the plugin has no solution options, or when the solution holds no
        /// option with the plugin's first option name.
        /// </summary>
        private IConfigurationOption GetSolutionOptionsForPluginSafe(ISolution solution, IPlugin plugin)
        {
            var pluginOptionsName = plugin.SolutionConfigurationOptions.FirstOrDefault()?.Definition.Name;
            IConfigurationOption pluginOptions = default;
            if (pluginOptionsName != null)
            {
                pluginOptions = solution.PluginConfigurationOptions.FirstOrDefault(co => co.Definition.Name == pluginOptionsName);
            }

            return pluginOptions;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            // Part of the standard dispose pattern: it stops the runtime from running a finalizer
            // that a derived class might add, since the container is already disposed.
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public bool HandlePluginExceptionAndFailPluginIfNecessary(Exception ex, IPlugin plugin, out MessageMetadata failureReason)
        {
            // The failure reason is set only when the plugin was actually marked failed.
            var failed = FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
            // FailPluginIfNecessary also returns true for a PluginFailedException, which marks the
            // plugin failed without logging. In that case the reason is still set here.
            failureReason = failed ? MessageMetadata.ErrorOccurredInSupportComponent : null;
            return failed;
        }

        public IEnumerable<Type> GetDtoTypes()
        {
            var pluginDtoTypes = new List<Type>();

            // Reads providers straight from the container, without initializing the plugins first,
            // and logs failures as stateful.
            foreach (var plugin in _pluginCompositionContainer.Plugins.ToArray())
            {
                try
                {
                    var provider = plugin.GetCustomConfigurationOptionValueProvider();

                    if (provider != null)
                    {
                        pluginDtoTypes.AddRange(provider.ConfigurationOptionValueDtoTypes);
                    }
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Stateful, plugin.ProductName);
                }
            }

            return pluginDtoTypes;
        }

        public bool TryConvert(ICustomConfigurationOptionValue value, out CustomConfigurationOptionValueDto valueDto)
        {
            // The plugin is found before initialization. Plugins are initialized only once a match
            // exists, and before the provider converts the value.
            var plugin = GetPluginThatSupportsConversion(value);
            if (plugin != null)
            {
                EnsurePluginsInitialized();
                try
                {
                    var provider = plugin.GetCustomConfigurationOptionValueProvider();
                    valueDto = provider.Convert(value);
                    return true;
                }
                catch (Exception ex)
                {
                    // After a conversion error the plugin is marked failed, and the method falls
                    // through to return false with a null output.
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Stateful, plugin.ProductName);
                }
            }

            valueDto = null;
            return false;
        }

        public bool TryConvert(CustomConfigurationOptionValueDto valueDto, out ICustomConfigurationOptionValue value)
        {
            // Mirrors the other overload: the DTO's runtime type picks the plugin, then plugins
            // are initialized before the provider converts back.
            var plugin = GetPluginThatSupportsConversion(valueDto);
            if (plugin != null)
            {
                EnsurePluginsInitialized();
                try
                {
                    var provider = plugin.GetCustomConfigurationOptionValueProvider();
                    value = provider.Convert(valueDto);
                    return true;
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Stateful, plugin.ProductName);
                }
            }

            value = null;
            return false;
        }

        /// <param name="disposing">A value indicating whether the object is being disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing, so the container is disposed at most once.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The container is disposed only on the explicit path. When disposing is false,
                // only the flag is set.
                _pluginCompositionContainer?.Dispose();
            }

            _disposed = true;
        }

        private IPlugin GetPlugin(string path)
        {
            var extension = NiLongPath.GetExtension(path);
            // Container order decides the winner when two plugins list the same extension. The
            // first match is returned, whether or not it is a FailedPlugin.
            foreach (var plugin in InitializedPlugins)
            {
                foreach (var fileExtension in plugin.FileExtensions)
                {
                    if (fileExtension.PathEquals(extension))
                    {
                        return plugin;
                    }
                }
            }

            return null;
        }

        private bool IsFileDiscoverableByPlugin(IPlugin plugin, string path, out string details)
        {
            var filenameExt = NiLongPath.GetExtension(path);
            // The plugin's list pairs an extension (Item1) with a reason text (Item2). A match
            // means the file is not discoverable, and its reason is passed out as details.
            var notDiscoverable = plugin?.FileExtensionsThatAreNotDiscoverable.FirstOrDefault(t => t.Item1.PathEquals(filenameExt));
            details = notDiscoverable?.Item2;

            // If it's not on the not discoverable list, it's discoverable
            return notDiscoverable == null;
        }

        /// <summary>
        /// Returns whether the plugin was marked failed. The metadata and parameters describe the
        /// specific message, such as a product name or a file path, and it is logged after the
        /// generic product-support message.
        /// </summary>
        private bool FailPluginIfNecessary(MessageMetadata messageMetadata, IPlugin plugin, Exception ex, Operation operation, Duration duration, params object[] logMessageParameters)
        {
            // Do not log if someone requested cancel. Don't mark the plugin as failed.
            if (ex is HandledException || ex is OperationCanceledException)
            {
                // Cancellation and already-handled exceptions leave the plugin alone and are not
                // logged. Because of this, methods that do not rethrow cancellation themselves
                // simply drop it here.
                return false;
            }

            // The plugin is replaced before any logging, so it counts as failed even when logging
            // is skipped just below.
            FailPlugin(plugin, ex);

            // Do not log if the result of an inner plugin manager call the true plugin will need to be marked as failed by the original caller
            if (ex is PluginFailedException)
            {
                return true;
            }

            // The generic product-support failure is always logged first with the product name. A
            // DetailedException adds its own details, and the full exception is then recorded
            // internally.
            _logger.LogUserMessageForException(MessageMetadata.ProductSupportFailed, operation, duration, ex, null, new[] { plugin.ProductName });

            if (ex is DetailedException detailedException)
            {
                _logger.LogDetailedException(detailedException, operation, duration);
            }

            _logger.LogExceptionInternally(MessageMetadata.UnexpectedException.Message, ex);

            // Skips the specific message when it has the same code as the generic one, as with
            // Initialize failures, so the same user message is not logged twice.
            if (messageMetadata.MessageCode != MessageMetadata.ProductSupportFailed.MessageCode)
            {
                _logger.LogUserMessageForException(messageMetadata, operation, duration, ex, null, logMessageParameters);
            }

            return true;
        }

        private void EnsurePluginsInitialized()
        {
            if (!_pluginsInitialized)
            {
                InitializePlugins();
            }
        }

        private void InitializePlugins()
        {
            // Overlapping extensions are reported before initialization, across all container
            // entries, because GetPlugin will route each overlapping extension only to the first
            // plugin.
            LogIfExtensionHandledByMultiplePlugins();

            foreach (var plugin in _pluginCompositionContainer.Plugins.ToArray())
            {
                // Entries that already failed, for example while supplying command line parameters
                // or DTO types before initialization, are not initialized.
                if (plugin is FailedPlugin)
                {
                    continue;
                }

                try
                {
                    // The manager passes itself, so a plugin can call back into it. Such a call
                    // during Initialize that reaches EnsurePluginsInitialized starts
                    // initialization again, because the flag is still false.
                    plugin.Initialize(_context, _sourceRootDirectoryMapper, _targetRootDirectoryMapper, _fileSystemAccessor, SolutionProvider, _logger, this);
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ProductSupportFailed, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }

            // Root directories are read only after every Initialize call has been made. This loop
            // covers every container entry, including those replaced during initialization.
            AddPluginRootDirectories();

            // Set even when some plugins failed, so a failed Initialize is not retried on later
            // calls.
            _pluginsInitialized = true;
        }

        private void LogIfExtensionHandledByMultiplePlugins()
        {
            // Extensions are compared ignoring case, as GetPlugin matches them.
            var extensionsPlugins = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase); // Extension : List<plugin name>
            var extensionMultipleOccurrences = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var plugin in _pluginCompositionContainer.Plugins)
            {
                foreach (var extension in plugin.FileExtensions)
                {
                    if (!extensionsPlugins.ContainsKey(extension))
                    {
                        extensionsPlugins.Add(extension, new List<string>());
                    }

                    // Plugin names are appended, not deduplicated. If one plugin lists the same
                    // extension twice, its name appears twice, and the extension is reported as
                    // handled by multiple plugins.
                    extensionsPlugins[extension].Add(plugin.Name);

                    if (extensionsPlugins[extension].Count > 1)
                    {
                        // The set keeps each extension only once. For example, with three plugins
                        // sharing one extension, the count reaches 2 and then 3, but one table row
                        // is produced.
                        extensionMultipleOccurrences.Add(extension);
                    }
                }
            }

            if (extensionMultipleOccurrences.Any())
            {
                var intersectionLogInformation = new List<ILogDetailData>(extensionMultipleOccurrences.Count);
                foreach (var extensionMultipleOccurrence in extensionMultipleOccurrences)
                {
                    var plugins = extensionsPlugins[extensionMultipleOccurrence];

                    // Each row holds the extension with one child per plugin name. For example,
                    // plugins P and Q sharing an extension give that extension with children P and
                    // Q.
                    var extensionLogInformation = new LogDetailData(extensionMultipleOccurrence);
                    foreach (var plugin in plugins)
                    {
                        extensionLogInformation.AddChild(new LogDetailData(plugin));
                    }

                    intersectionLogInformation.Add(extensionLogInformation);
                }

                var logDetail = LogDetails.CreateTable(intersectionLogInformation);
                // All overlaps go out in a single log message carrying the table. Nothing is
                // logged when there is no overlap.
                _logger.LogMessage(MessageMetadata.ExtensionHandledByMultipleSupportPackages, Operation.None, Duration.Transient, logDetails: logDetail);
            }
        }

        private void AddPluginRootDirectories()
        {
            foreach (var plugin in _pluginCompositionContainer.Plugins.ToArray())
            {
                try
                {
                    // If the target roots are added but the source roots then throw, the target
                    // roots stay registered while the plugin is marked failed.
                    _targetRootDirectoryMapper.AddRootDirectories(plugin.TargetRootDirectories);
                    _sourceRootDirectoryMapper.AddRootDirectories(plugin.SourceRootDirectories);
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }
        }

        private List<IConfigurationOption> GetConfigurationOptions(string configuration)
        {
            var configurationOptions = new List<IConfigurationOption>();

            foreach (var plugin in InitializedPlugins.ToArray())
            {
                try
                {
                    // A plugin that returns null for the requested property contributes nothing
                    // instead of failing.
                    var options = GetOptions(plugin, configuration)
                                  ?? new List<IConfigurationOption>();
                    // Each option is copied through the ConfigurationOption copy constructor, so
                    // edits made by callers land on the copies.
                    var copyOptions = options.Select(CopyPluginConfigurationOption);
                    configurationOptions.AddRange(copyOptions);
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Transient, plugin.ProductName);
                }
            }

            return configurationOptions;
        }

        private IEnumerable<IConfigurationOption> GetOptions(IPlugin plugin, string configuration)
        {
            // Dispatches on the property name passed by the four public getters. Any other string
            // yields an empty list.
            switch (configuration)
            {
                case nameof(IPlugin.SolutionConfigurationOptions):
                    return plugin.SolutionConfigurationOptions;
                case nameof(IPlugin.DistributionConfigurationOptions):
                    return plugin.DistributionConfigurationOptions;
                case nameof(IPlugin.DistributionItemConfigurationOptions):
                    return plugin.DistributionItemConfigurationOptions;
                case nameof(IPlugin.SourceItemConfigurationOptions):
                    return plugin.SourceItemConfigurationOptions;
                default:
                    return new List<IConfigurationOption>();
            }
        }

        /// <summary>
        /// Copy constructor for plugin configuration options that non-plugin component(s) can mutate into an intended value.
        /// </summary>
        /// <param name="option">The plugin's configuration option to be copied.</param>
        /// <returns>A copy configuration option that is a plugin's default</returns>
        private IConfigurationOption CopyPluginConfigurationOption(IConfigurationOption option)
        {
            return new ConfigurationOption(option);
        }

        private void FailPlugin(IPlugin plugin, Exception exception)
        {
            // A plugin that is already a wrapper is left as it is, so failing it again neither
            // nests wrappers nor replaces it twice.
            if (plugin is FailedPlugin)
            {
                return;
            }

            var failedPlugin = new FailedPlugin(plugin, exception);

            // The wrapper is initialized only if the container actually swapped it in. It receives
            // only the logger, and every other dependency is null.
            if (_pluginCompositionContainer.ReplacePlugin(plugin, failedPlugin))
            {
                failedPlugin.Initialize(null, null, null, null, null, _logger, null);
            }
        }

        private IPlugin GetPluginThatSupportsConversion(ICustomConfigurationOptionValue value)
        {
            foreach (var plugin in _pluginCompositionContainer.Plugins.ToArray())
            {
                try
                {
                    var provider = plugin.GetCustomConfigurationOptionValueProvider();

                    if (provider != null)
                    {
                        // Matching is on the exact runtime type, so a subclass of a listed type
                        // finds no plugin. The first plugin in container order wins.
                        if (provider.ConfigurationOptionValueTypes.Contains(value.GetType()))
                        {
                            return plugin;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A provider that throws fails its plugin, and the search moves on to the next
                    // plugin.
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Stateful, plugin.ProductName);
                }
            }

            return null;
        }

        private IPlugin GetPluginThatSupportsConversion(CustomConfigurationOptionValueDto valueDto)
        {
            foreach (var plugin in _pluginCompositionContainer.Plugins.ToArray())
            {
                try
                {
                    var provider = plugin.GetCustomConfigurationOptionValueProvider();

                    if (provider != null)
                    {
                        // As in the other overload, the DTO's exact runtime type must appear in
                        // the provider's DTO type list.
                        if (provider.ConfigurationOptionValueDtoTypes.Contains(valueDto.GetType()))
                        {
                            return plugin;
                        }
                    }
                }
                catch (Exception ex)
                {
                    FailPluginIfNecessary(MessageMetadata.ErrorOccurredInSupportComponent, plugin, ex, Operation.None, Duration.Stateful, plugin.ProductName);
                }
            }

            return null;
        }
    }
}
