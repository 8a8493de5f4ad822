using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
  /// <summary>
  /// Wrapper for a plugin that failed to initialize.
  /// </summary>
  public class FailedPlugin : IPlugin
  {
    /// <summary>
    /// This stays null until Initialize runs, and DiscoverDependencies needs it to report the
    /// failure.
    /// </summary>
    private ILogger _logger;
    private bool _disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="FailedPlugin"/> class.
    /// </summary>
    /// <param name="originalPlugin">The plugin that failed to initialize.</param>
    /// <param name="exception">The exception that was thrown when originalPlugin failed to initialize.</param>
    public FailedPlugin(IPlugin originalPlugin, Exception exception)
    {
      // Name, product and file extensions are passed through to this plugin, so files it claims
      // are still routed here and can be reported as failed.
      OriginalPlugin = originalPlugin;
      Exception = exception;
    }

    /// <summary>
    /// Gets the name of the plugin to show in a userinterface context.
    /// </summary>
    public string Name { get; } = SharedEngineStrings.FailedPluginName;

    /// <summary>
    /// Gets the original plugin which failed to initialize.
    /// </summary>
    public IPlugin OriginalPlugin { get; }

    /// <summary>
    /// Gets the name of the product this plugin requires
    /// to create a distributable package from its source files.
    /// </summary>
    public string ProductName => OriginalPlugin.ProductName;

    /// <summary>
    /// The file extensions that this plugin handles.
    /// </summary>
    public IEnumerable<string> FileExtensions => OriginalPlugin.FileExtensions;

    /// <summary>
    /// File extensions that this plugin handles that cannot be discovered.
    /// The first string in the tuple is the file extension or file extensions,
    /// space-delimited and prefixed with a period. The second string is a description of the file
    /// extensions that are not handled.
    /// </summary>
    public IEnumerable<Tuple<string, string>> FileExtensionsThatAreNotDiscoverable => OriginalPlugin.FileExtensionsThatAreNotDiscoverable;

    /// <summary>
    /// The sequence of target directories that map to by this plugin.
    /// Order them from the most narrowly defined to the most broadly defined.
    /// Here is an example for LabVIEW:
    /// 1) ExecutionSystem16,
    /// 2) DataNotAccessible, and
    /// 3) ExecutionSystemIndependent.
    /// An empty enumeration indicates that this plugin does not support package distribution.
    /// </summary>
    public IEnumerable<TargetRootDirectory> TargetRootDirectories => Enumerable.Empty<TargetRootDirectory>();

    /// <summary>
    /// The sequence of source directories that should have root directories created for this plugin.
    /// An empty enumeration indicates that mapping logic will be generic.
    /// </summary>
    public IEnumerable<RootDirectory> SourceRootDirectories => Enumerable.Empty<TargetRootDirectory>();

    /// <summary>
    /// Configuration options for the solution.
    /// </summary>
    public List<IConfigurationOption> SolutionConfigurationOptions => new List<IConfigurationOption>();

    /// <summary>
    /// Configuration options for the distribution.
    /// </summary>
    public List<IConfigurationOption> DistributionConfigurationOptions => new List<IConfigurationOption>();

    /// <summary>
    /// Configuration options for distribution items.
    /// </summary>
    public List<IConfigurationOption> DistributionItemConfigurationOptions => new List<IConfigurationOption>();

    /// <summary>
    /// Configuration options for source items.
    /// </summary>
    public List<IConfigurationOption> SourceItemConfigurationOptions => new List<IConfigurationOption>();

    /// <summary>
    /// The exception that caused the <see cref="OriginalPlugin"/> to fail to initialize.
    /// </summary>
    public Exception Exception { get; }

    /// <summary>
    /// The command-line parameters specific to this plugin. These can be set via the command-line and the API,
    /// and will be available in all building and validation contexts. Command-line users will be able to specify
    /// shortened names if unambiguous. These parameter IDs will also be added to the root schema during serialization.
    /// </summary>
    public IEnumerable<CommandLineParameter> CommandLineParameters => Enumerable.Empty<CommandLineParameter>();
    #region IPlugin functions

    /// <summary>
    /// The method to initialize the plugin.
    /// </summary>
    /// <param name="context">Component context to resolve resources from.</param>
    /// <param name="sourceRootDirectoryMapper">Source map that has information about
    /// the root directories in the source provided by the user.</param>
    /// <param name="targetRootDirectoryMapper">Contains information about the root
    /// directories in the target. It is also used to obtain SourceToTargetDirectoryMap
    /// for setting up mappings from source to target.</param>
    /// <param name="fileSystemAccessor">Provides access to the file system so that
    /// plugins don't call System.IO directly.</param>
    /// <param name="solutionProvider">Solution provider that has information about solution item configurations.</param>
    /// <param name="logger">The logger instance </param>
    /// <param name="pluginManager">The pluginManager instance</param>
    public void Initialize(IComponentContext context, ISourceRootDirectoryMapper sourceRootDirectoryMapper, ITargetRootDirectoryMapper targetRootDirectoryMapper, IFileSystemAccessor fileSystemAccessor, ISolutionProvider solutionProvider, ILogger logger, IPluginManager pluginManager)
    {
      // Apart from keeping the logger, nothing is set up; the other stage methods do nothing.
      _logger = logger;
    }

    /// <summary>
    /// The method is called before discovery takes place.
    /// </summary>
    /// <param name="token">Allows the plugin to quickly exit if called from a background task in the UI.</param>
    public void PreDiscovery(System.Threading.CancellationToken token)
    {
    }

    /// <summary>
    /// The method is called after discovery takes place.
    /// </summary>
    /// <param name="token">Allows the plugin to quickly exit if called from a background task in the UI.</param>
    public void PostDiscovery(System.Threading.CancellationToken token)
    {
    }

    /// <summary>
    /// This method determines the top-level item and its dependencies for a file.
    /// The method should use the sourceItemCreator parameter to create the source item.
    /// To establish a parent/child relationship between source items use <see cref="ISourceItem.AddRelationship"/>.
    /// </summary>
    /// <param name="path">Full file path for which the dependencies are discovered.</param>
    /// <param name="sourceItemCreator">Creates a source node for plugins to assign the default configurations.</param>
    /// <param name="token">Allows the discovery algorithm to timeout if the plugin spends too much time in an operation.</param>
    /// <param name="dependencies">Output parameter - populated with the topmost source item.</param>
    public void DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, System.Threading.CancellationToken token, out ISourceItem dependencies)
    {
      // The user-facing message names the product, and the original initialization exception is
      // kept as the inner exception so its details stay in the log.
      var exceptionWithUserMessage = new Exception(MessageMetadata.ProductSupportFailed.Message.FormatUserText(ProductName), Exception);
      _logger.LogUserMessageForException(MessageMetadata.PluginDiscoverForFileFailed, Operation.Discover, Duration.Stateful, exceptionWithUserMessage, null, new object[] { path });
      // A null result means no source item is created for this file.
      dependencies = null;
    }

    /// <summary>
    /// The default paths that should be excluded from discovery.
    /// The format to provide paths is in this section: https://msdn.microsoft.com/en-us/library/bb773621.aspx
    /// </summary>
    public IEnumerable<string> DefaultPathExclusions => Array.Empty<string>();

    /// <summary>
    /// The default company products that should be excluded from discovery.
    /// </summary>
    public IEnumerable<CompanyProduct> DefaultCompanyProductExclusions => Array.Empty<CompanyProduct>();

    /// <summary>
    /// Method to get a custom summary for a plugin
    /// </summary>
    /// <returns>List LogEventInfo which is a summary of the build for the given type</returns>
    public IEnumerable<LogEntryPayload> GetBuildSummary()
    {
      return Array.Empty<LogEntryPayload>();
    }

    /// <summary>
    /// Method to get the protected directories for a given plugin
    /// </summary>
    /// <returns>List of relative paths for protected directories</returns>
    public IEnumerable<string> GetDefaultProtectedDirectories()
    {
      return Array.Empty<string>();
    }

    /// <summary>
    /// Method to get analysis rules for a given plugin
    /// </summary>
    /// <returns>Analysis rules for a given plugin</returns>
    public IEnumerable<IAnalysisRule> GetAnalysisRules()
    {
      return Array.Empty<IAnalysisRule<IModelBase>>();
    }

    #endregion

    #region Distribution Stage

    /// <summary>
    /// This method is called before a build's items are distributed.
    /// It filters out the items that are OK to distribute, the gets called for each target.
    /// </summary>
    /// <param name="distributionGroup">The distribution group whose items are about to be distributed.</param>
    /// <param name="token">Used to check if build has been canceled.</param>
    public void BuildPreCopy(IDistributionGroup distributionGroup, System.Threading.CancellationToken token)
    {
    }

    /// <summary>
    /// This method is called after a build's items are distributed
    /// It gets called for each target.
    /// </summary>
    /// <param name="distributionGroup">The distribution group whose items have been distributed.</param>
    /// <param name="stageDirectoryFullPath">Full path of the directory we are moving to.</param>
    /// <param name="token">Used to check if build has been canceled.</param>
    public void BuildPostCopy(IDistributionGroup distributionGroup, string stageDirectoryFullPath, System.Threading.CancellationToken token)
    {
    }

    #endregion

    #region Configuration Options

    /// <summary>
    /// This method is called when the solution's configuration options change.
    /// A plugin should update the solution configurations according to the user's selections.
    /// OptionValues are the option values for the items' configuration options.
    /// </summary>
    /// <param name="dialogOptionValues">Dialog option values that represent the user's configuration option selections.</param>
    public void SolutionConfigurationOptionsChanged(IDialogConfigurationOptionValues dialogOptionValues)
    {
    }

    /// <summary>
    /// This method is called to update the dynamic value for target filters.
    /// </summary>
    /// <param name="optionValues">Configuration option values for the distribution item.</param>
    /// <param name="oldDistributionName">Old distribution name.</param>
    /// <param name="newDistributionName">New distribution name.</param>
    public void UpdateDistributionName(IList<IConfigurationOptionValue> optionValues, string oldDistributionName, string newDistributionName)
    {
    }

    /// <summary>
    /// This updates the dynamic value for target filters.
    /// </summary>
    /// <param name="optionValues">Configuration option values for the distribution item.</param>
    /// <param name="package">Package that contains the targets to which the distribution item might be moved to.</param>
    /// <param name="requiredMoves">New computed required moves for all source items.</param>
    public void UpdateArchitecture(
      IList<IConfigurationOptionValue> optionValues,
      IPackage package,
      IEnumerable<IRequiredTargetMove> requiredMoves)
    {
    }



    #endregion

    /// <summary>
    /// Query a plugin for its services.
    /// </summary>
    /// <typeparam name="T">Type of the service being queried. For interface querying, this must be a reference type.</typeparam>
    /// <returns>The queried service.</returns>
    public QueryResult<T> QueryService<T>()
      where T : class
    {
      // The custom option value provider is still taken from the original plugin, so option values
      // already saved for this product can still be resolved.
      if (typeof(T) == typeof(ICustomConfigurationOptionValueProvider))
      {
        return OriginalPlugin.QueryService<T>();
      }
      // For any other type, the result wraps this object cast to T, or null when it does not
      // implement T.
      return new QueryResult<T>(this as T);
    }

    /// <summary>
    /// Disposes of this <see cref="FailedPlugin"/>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Actual Dispose. Used by derived classes.
    /// </summary>
    /// <param name="disposing"> <c>true</c>: dispose is called explicitly in the code, <c>false</c>: dispose is called by the GC finalizer</param>
    protected virtual void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }
      _disposed = true;
    }
  }
}
