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

        await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile("a.hplug", "b.txt") }, CancellationToken.None);
        solution.AddDistribution(engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(ISourceDistribution)]("Dist", solution));
        await engine.Resolve<IBuilder>().BuildDistributionGroupsAsync(solution.DistributionGroups, CancellationToken.None);

        Assert.Contains(solution.SourceItems, item => item.AbsolutePath == dependency);
        Assert.Equal(new[] { "Initialize", "Analyze", "PreStage", "PostStage" }, Plugin(engine).Calls);
        Assert.Equal("from the test plugin module", engine.Container.ResolveNamed<string>("TestPlugin"));
    }

    [Fact]
    public async Task PluginThatThrowsInInitializeBecomesFailedPlugin()
    {
        using var engine = new EngineFixture();
        var pluginManager = engine.Resolve<IPluginManager>();

        var plugins = await Task.Run(() => { TestPlugin.FailInitialize.Value = true; return pluginManager.InitializedPlugins.ToList(); });

        Assert.IsType<TestPlugin>(Assert.IsType<FailedPlugin>(Assert.Single(plugins)).OriginalPlugin);
        Assert.Contains(MessageMetadata.ProductSupportFailed.Message.FormatUserText("Test product"), engine.LogText);
    }

    [Fact]
    public void CommandLineParameterIsListedBeforeInitializeAndInitializesOnUse()
    {
        using var engine = new EngineFixture();
        var parameters = new List<CommandLineParameter>();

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
        StringValue(provider.Solution).Value = "saved";
        provider.TrySaveSolution(path, out _);

        await provider.TryLoadSolutionAsync(path);

        Assert.Equal("saved", StringValue(provider.Solution).Value);
        Assert.Contains("Options saved", Plugin(engine).Calls);
        // Without the plugin the setting cannot be read, and the load says so.
        using var other = new EngineFixture();
        var result = await Task.Run(() => { TestPlugin.FailInitialize.Value = true; return other.Resolve<ISolutionProvider>().TryLoadSolutionAsync(path); });
        Assert.Contains(result.Warnings, w => w.Contains(TestPlugin.OptionName));
    }

    private static TestPlugin Plugin(EngineFixture engine) =>
        engine.Resolve<IPluginCompositionContainer>().Plugins.OfType<TestPlugin>().Single();

    private static IStringConfigurationOptionValue StringValue(ISolution solution) =>
        (IStringConfigurationOptionValue)((IDialogConfigurationOptionValues)solution.PluginConfigurationOptions
            .Single(o => o.Definition.Name == TestPlugin.OptionName).Value).Values[0];
}
