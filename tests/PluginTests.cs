/*
 * Drives the test plugins through the engine's plugin manager. It covers .hplug discovery and the
 * order of plugin hooks during a build, wrapping a throwing plugin in FailedPlugin, an extension
 * claimed twice, initializing from a command-line option only when it is used, and saving and
 * loading a plugin setting. Switches on TestPlugin and SecondTestPlugin are set inside Task.Run
 * together with the fixture or call they should affect, not in the test's own flow.
 */
using Autofac;
using Autofac.Features.Indexed;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Tests.Plugin;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

/// <summary>
/// Jobs 21-23 through tests/plugin (Engine.Plugins.TestPlugin.dll), which the engine finds beside
/// its own assembly.
/// </summary>
public class PluginTests
{
    [Fact]
    public async Task PluginDiscoversAnalyzesAndStages()
    {
        using var engine = new EngineFixture();
        var provider = engine.Resolve<ISolutionProvider>();
        provider.NewSolution();
        provider.TrySaveSolution(Path.Combine(engine.Folder, "s.pbs"), out _);
        var solution = provider.Solution;
        var dependency = engine.WriteFile("b.txt");

        // The content of a.hplug is the name b.txt. The plugin is expected to report that file as
        // a dependency, so b.txt appears among the solution's source items after discovery.
        await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile("a.hplug", "b.txt") }, CancellationToken.None);
        solution.AddDistribution(engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(ISourceDistribution)]("Dist", solution));
        // Building the groups runs the plugin hooks. Calls records them in order, and Initialize
        // comes first because nothing before the build used the plugin.
        await engine.Resolve<IBuilder>().BuildDistributionGroupsAsync(solution.DistributionGroups, CancellationToken.None);

        Assert.Contains(solution.SourceItems, item => item.AbsolutePath == dependency);
        Assert.Equal(new[] { "Initialize", "Analyze", "PreStage", "PostStage" }, Plugin(engine).Calls);
        // The named string is registered by the plugin's own module, which shows that modules from
        // a plugin assembly join the engine container.
        Assert.Equal("from the test plugin module", engine.Container.ResolveNamed<string>("TestPlugin"));
    }

    [Fact]
    public async Task PluginThatThrowsInInitializeBecomesFailedPlugin()
    {
        // The start initializes the plugins when it loads the default exclusions.
        using var engine = await Task.Run(() => { TestPlugin.FailInitialize.Value = true; return new EngineFixture(); });
        var pluginManager = engine.Resolve<IPluginManager>();

        var plugins = pluginManager.InitializedPlugins.ToList();

        // Exactly one FailedPlugin is expected, and it wraps the TestPlugin instance. The log
        // carries the product-support message formatted with "Test product".
        Assert.IsType<TestPlugin>(Assert.Single(plugins.OfType<FailedPlugin>()).OriginalPlugin);
        Assert.Contains(MessageMetadata.ProductSupportFailed.Message.FormatUserText("Test product"), engine.LogText);
        // A cancellation fails no plugin.
        var second = plugins.OfType<SecondTestPlugin>().Single();
        // False with a null reason means the cancellation is not treated as a plugin fault, so the
        // second plugin stays among the initialized plugins.
        Assert.False(pluginManager.HandlePluginExceptionAndFailPluginIfNecessary(new OperationCanceledException(), second, out var reason));
        Assert.Null(reason);
        Assert.Contains(second, pluginManager.InitializedPlugins);

        // ".hplug" and ".HPLUG" claimed by two plugins are one extension.
        using var claimed = await Task.Run(() => { SecondTestPlugin.Mode.Value = "extension"; return new EngineFixture(); });
        // In extension mode, SecondTestPlugin claims the same extension with different letter
        // case. The start is expected to log the conflict as one extension handled by several
        // plugins.
        Assert.Contains(MessageMetadata.ExtensionHandledByMultipleSupportPackages.Message, claimed.LogText);

        // A plugin whose settings throw is failed, and the other plugins' settings still read.
        using var throwing = new EngineFixture();
        var provider = throwing.Resolve<ISolutionProvider>();
        // The options mode is set in the same task that creates the solution, where plugin
        // settings are read. TestPlugin's setting still comes back with its default, and exactly
        // one plugin is failed.
        var value = await Task.Run(() => { SecondTestPlugin.Mode.Value = "options"; provider.NewSolution(); return StringValue(provider.Solution).Value; });
        Assert.Equal("default", value);
        Assert.Single(throwing.Resolve<IPluginManager>().InitializedPlugins.OfType<FailedPlugin>());
    }

    [Fact]
    public void CommandLineParameterIsListedBeforeInitializeAndInitializesOnUse()
    {
        // A command line is read before the start loads the defaults, which initializes plugins.
        using var engine = new EngineFixture(loadDefaultMatches: false);
        var parameters = new List<CommandLineParameter>();

        // Listing parameters must not initialize the plugin, so Calls stays empty. Invoking the
        // hplug= option's action initializes it first and then passes "x".
        engine.Resolve<IPluginManager>().GetCommandLineParameters(parameters);
        Assert.Empty(Plugin(engine).Calls);
        parameters.Single(p => p.Prototype == "hplug=").Action("x");

        Assert.Equal(new[] { "Initialize", "option x" }, Plugin(engine).Calls);
    }

    [Fact]
    public async Task PluginSettingIsSavedReadBackAndReachesThePlugin()
    {
        using var engine = new EngineFixture();
        var provider = engine.Resolve<ISolutionProvider>();
        var path = Path.Combine(engine.Folder, "s.pbs");
        provider.NewSolution();
        // Changes the plugin's string setting before saving, so the file holds "saved" rather than
        // the default.
        StringValue(provider.Solution).Value = "saved";
        provider.TrySaveSolution(path, out _);

        await provider.TryLoadSolutionAsync(path);

        Assert.Equal("saved", StringValue(provider.Solution).Value);
        // The load is expected to push the value it reads into the plugin, which records "Options
        // saved".
        Assert.Contains("Options saved", Plugin(engine).Calls);
        // Without the plugin the setting cannot be read, and the load says so.
        using var other = await Task.Run(() => { TestPlugin.FailInitialize.Value = true; return new EngineFixture(); });
        // In this engine TestPlugin failed to initialize, so nothing can read the saved setting.
        // The load returns a warning naming the option.
        var result = await other.Resolve<ISolutionProvider>().TryLoadSolutionAsync(path);
        Assert.Contains(result.Warnings, w => w.Contains(TestPlugin.OptionName));
    }

    /// <summary>
    /// Each engine's composition container is expected to hold one TestPlugin; Single throws if
    /// discovery found none or several.
    /// </summary>
    private static TestPlugin Plugin(EngineFixture engine) =>
        engine.Resolve<IPluginCompositionContainer>().Plugins.OfType<TestPlugin>().Single();

    /// <summary>
    /// Finds the plugin option named TestPlugin.OptionName and takes the first entry of its dialog
    /// values. The casts assume that option's value is a dialog whose first value is a string
    /// value.
    /// </summary>
    private static IStringConfigurationOptionValue StringValue(ISolution solution) =>
        (IStringConfigurationOptionValue)((IDialogConfigurationOptionValues)solution.PluginConfigurationOptions
            .Single(o => o.Definition.Name == TestPlugin.OptionName).Value).Values[0];
}
