/*
 * Supplies the MEF-exported plugins and the Autofac module that the engine tests load. TestPlugin
 * claims one extension and reads dependency paths from each claimed file. It also serves as its
 * own analysis rule and appends a tag to Calls for each engine hook it receives, so a test can see
 * which hooks ran and in what order. SecondTestPlugin stays idle unless the async-local Mode turns
 * on an extension claim that differs only in case, or a settings getter that throws.
 * TestPluginModule adds one named string to the container.
 */
using System.ComponentModel.Composition;
using Autofac;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine.Tests.Plugin;

/// <summary>
/// The tests' plugin: claims ".hplug" files, whose lines name the files they depend on, and writes
/// down in Calls what the engine asks of it.
/// </summary>
[Export(typeof(IPlugin))]
public class TestPlugin : IPlugin, IAnalysisRule<IDistributionGroup>
{
    /// <summary>
    /// The name half of the one solution option this plugin defines, paired with the category
    /// "TestPlugin".
    /// </summary>
    public const string OptionName = "Test plugin setting";

    /// <summary>Makes Initialize throw, for the test that sets it only.</summary>
    public static readonly AsyncLocal<bool> FailInitialize = new();

    /// <summary>
    /// Holds the tags in call order: "Initialize", "Analyze", "PreStage", "PostStage", "Options
    /// &lt;value&gt;" and "option &lt;value&gt;".
    /// </summary>
    public List<string> Calls { get; } = new();

    public string Name => "Test plugin";
    public string ProductName => "Test product";
    public IEnumerable<string> FileExtensions => new[] { ".hplug" };
    public IEnumerable<Tuple<string, string>> FileExtensionsThatAreNotDiscoverable => Array.Empty<Tuple<string, string>>();
    public IEnumerable<TargetRootDirectory> TargetRootDirectories => Array.Empty<TargetRootDirectory>();
    public IEnumerable<RootDirectory> SourceRootDirectories => Array.Empty<RootDirectory>();
    /// <summary>
    /// Defines one string option whose starting value is "default".
    /// SolutionConfigurationOptionsChanged reads the first value back as a string, which holds only
    /// while this stays the first value.
    /// </summary>
    public List<IConfigurationOption> SolutionConfigurationOptions { get; } = new()
    {
        new ConfigurationOption(new ConfigurationOptionDefinition("TestPlugin", OptionName),
            new DialogConfigurationOptionValues(new List<IConfigurationOptionValue> { new StringConfigurationOptionValue("default") })),
    };
    public List<IConfigurationOption> DistributionConfigurationOptions { get; } = new();
    public List<IConfigurationOption> DistributionItemConfigurationOptions { get; } = new();
    public List<IConfigurationOption> SourceItemConfigurationOptions { get; } = new();
    public IEnumerable<string> DefaultPathExclusions => Array.Empty<string>();
    public IEnumerable<CompanyProduct> DefaultCompanyProductExclusions => Array.Empty<CompanyProduct>();
    /// <summary>
    /// The array is built anew on each read, but every Action closes over this instance, so a value
    /// v passed for the option adds "option v" to this plugin's Calls.
    /// </summary>
    public IEnumerable<CommandLineParameter> CommandLineParameters => new[]
    {
        new CommandLineParameter { Prototype = "hplug=", Description = "Test option", Action = v => Calls.Add("option " + v), CommandLineInvocationStage = CommandLineInvocationStage.PreAction },
    };

    public QueryResult<T> QueryService<T>() where T : class => new QueryResult<T>(null);

    public void Initialize(IComponentContext context, ISourceRootDirectoryMapper sourceRootDirectoryMapper, ITargetRootDirectoryMapper targetRootDirectoryMapper,
        IFileSystemAccessor fileSystemAccessor, ISolutionProvider solutionProvider, ILogger logger, IPluginManager pluginManager)
    {
        // The flag is checked before the tag is added, so a failed Initialize leaves no
        // "Initialize" in Calls.
        if (FailInitialize.Value)
        {
            throw new InvalidOperationException("Test plugin told to fail");
        }
        Calls.Add("Initialize");
    }

    /// <summary>
    /// Each line of the file is a path relative to the file's folder. For example, /in/a.hplug
    /// holding the line b.hplug gets a dependency on /in/b.hplug, and an empty file gets no
    /// dependencies.
    /// </summary>
    public void DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem sourceItem)
    {
        sourceItem = sourceItemCreator.GetOrCreateItemReference(path);
        foreach (var line in File.ReadAllLines(path))
        {
            sourceItem.AddDependentItem(sourceItemCreator.GetOrCreateItemReference(Path.Combine(Path.GetDirectoryName(path), line)));
        }
    }

    /// <summary>
    /// The plugin is its own only rule, so Execute below is the way analysis reaches Calls.
    /// </summary>
    public IEnumerable<IAnalysisRule> GetAnalysisRules() => new[] { this };

    /// <summary>
    /// Returns no report, so the tag in Calls is the only trace of the run.
    /// </summary>
    public IAnalysisReport Execute(IDistributionGroup item, CancellationToken token)
    {
        Calls.Add("Analyze");
        return null;
    }

    public void BuildPreCopy(IDistributionGroup distributionGroup, CancellationToken token) => Calls.Add("PreStage");

    public void BuildPostCopy(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token) => Calls.Add("PostStage");

    /// <summary>
    /// Records the first value, for example "Options default" when the starting value comes back
    /// unchanged.
    /// </summary>
    public void SolutionConfigurationOptionsChanged(IDialogConfigurationOptionValues dialogOptionValues) =>
        Calls.Add("Options " + ((IStringConfigurationOptionValue)dialogOptionValues.Values[0]).Value);

    public void PreDiscovery(CancellationToken token) { }
    public void PostDiscovery(CancellationToken token) { }
    public IEnumerable<LogEntryPayload> GetBuildSummary() => Array.Empty<LogEntryPayload>();
    /// <summary>
    /// Path.Combine uses the platform separator, so on Windows this gives
    /// "[ProgramData]\Protected".
    /// </summary>
    public IEnumerable<string> GetDefaultProtectedDirectories() => new[] { Path.Combine("[ProgramData]", "Protected") };
    public void UpdateDistributionName(IList<IConfigurationOptionValue> optionValues, string oldDistributionName, string newDistributionName) { }
    public void UpdateArchitecture(IList<IConfigurationOptionValue> optionValues, IPackage package, IEnumerable<IRequiredTargetMove> requiredMoves) { }
    public void Dispose() { }
}

/// <summary>
/// A second plugin, idle unless a test sets Mode: "extension" claims ".HPLUG", "options" throws
/// from its solution settings.
/// </summary>
[Export(typeof(IPlugin))]
public class SecondTestPlugin : IPlugin
{
    /// <summary>
    /// Null by default, which matches neither "extension" nor "options" and leaves the plugin idle.
    /// </summary>
    public static readonly AsyncLocal<string> Mode = new();

    public string Name => "Second test plugin";
    public string ProductName => "Second test product";
    /// <summary>
    /// ".HPLUG" differs from TestPlugin's ".hplug" only in letter case.
    /// </summary>
    public IEnumerable<string> FileExtensions => Mode.Value == "extension" ? new[] { ".HPLUG" } : Array.Empty<string>();
    public IEnumerable<Tuple<string, string>> FileExtensionsThatAreNotDiscoverable => Array.Empty<Tuple<string, string>>();
    public IEnumerable<TargetRootDirectory> TargetRootDirectories => Array.Empty<TargetRootDirectory>();
    public IEnumerable<RootDirectory> SourceRootDirectories => Array.Empty<RootDirectory>();
    /// <summary>
    /// While Mode is "options", the getter throws on every read; otherwise each read returns a
    /// fresh empty list.
    /// </summary>
    public List<IConfigurationOption> SolutionConfigurationOptions =>
        Mode.Value == "options" ? throw new InvalidOperationException("Second test plugin told to fail") : new();
    public List<IConfigurationOption> DistributionConfigurationOptions { get; } = new();
    public List<IConfigurationOption> DistributionItemConfigurationOptions { get; } = new();
    public List<IConfigurationOption> SourceItemConfigurationOptions { get; } = new();
    public IEnumerable<string> DefaultPathExclusions => Array.Empty<string>();
    public IEnumerable<CompanyProduct> DefaultCompanyProductExclusions => Array.Empty<CompanyProduct>();
    public IEnumerable<CommandLineParameter> CommandLineParameters => Array.Empty<CommandLineParameter>();
    public QueryResult<T> QueryService<T>() where T : class => new QueryResult<T>(null);
    public void Initialize(IComponentContext context, ISourceRootDirectoryMapper sourceRootDirectoryMapper, ITargetRootDirectoryMapper targetRootDirectoryMapper,
        IFileSystemAccessor fileSystemAccessor, ISolutionProvider solutionProvider, ILogger logger, IPluginManager pluginManager) { }
    /// <summary>
    /// Creates the item without opening the file, so the files it claims have no dependencies.
    /// </summary>
    public void DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem sourceItem) =>
        sourceItem = sourceItemCreator.GetOrCreateItemReference(path);
    public IEnumerable<IAnalysisRule> GetAnalysisRules() => Array.Empty<IAnalysisRule>();
    public void BuildPreCopy(IDistributionGroup distributionGroup, CancellationToken token) { }
    public void BuildPostCopy(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token) { }
    public void SolutionConfigurationOptionsChanged(IDialogConfigurationOptionValues dialogOptionValues) { }
    public void PreDiscovery(CancellationToken token) { }
    public void PostDiscovery(CancellationToken token) { }
    public IEnumerable<LogEntryPayload> GetBuildSummary() => Array.Empty<LogEntryPayload>();
    public IEnumerable<string> GetDefaultProtectedDirectories() => Array.Empty<string>();
    public void UpdateDistributionName(IList<IConfigurationOptionValue> optionValues, string oldDistributionName, string newDistributionName) { }
    public void UpdateArchitecture(IList<IConfigurationOptionValue> optionValues, IPackage package, IEnumerable<IRequiredTargetMove> requiredMoves) { }
    public void Dispose() { }
}

/// <summary>Registers a value the tests resolve, to show the engine takes in plugin modules.</summary>
[Export(typeof(IPluginModule))]
public class TestPluginModule : Module, IPluginModule
{
    /// <summary>
    /// Autofac calls Load while the container is built, after which the string can be resolved by
    /// the name "TestPlugin".
    /// </summary>
    protected override void Load(ContainerBuilder builder) => builder.RegisterInstance("from the test plugin module").Named<string>("TestPlugin");
}
