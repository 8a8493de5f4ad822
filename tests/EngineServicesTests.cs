/*
 * Runs engine services, each test on a fresh EngineFixture: the long-path toggle and its log line,
 * where the internal log is written and what pruning deletes, weak rename notifications,
 * target-root path mapping, and the moves of roots and custom executes when the architecture
 * changes. Each fixture's Dispose stops logging and deletes its temp folder. The long-path flag is
 * static, so the first test checks that it is off again once its scope ends.
 */
using Autofac;
using Autofac.Features.Indexed;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.Restricted.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

public class EngineServicesTests
{
    /// <summary>
    /// Replaces the provider's solution, then builds a package through the factory keyed by
    /// typeof(IPackage). The package knows its solution but is not added to its distributions,
    /// which these tests never need.
    /// </summary>
    private static IPackage NewPackage(EngineFixture engine, string name)
    {
        var provider = engine.Resolve<ISolutionProvider>();
        provider.NewSolution(true);
        var factories = engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>();
        return (IPackage)factories[typeof(IPackage)](name, provider.Solution);
    }

    [Fact]
    public void LongPathToggleSwitchesThePathLayerUntilDisposed()
    {
        using var engine = new EngineFixture();
        // The using block scopes the temporary enable. The assertion after the block expects
        // disposing EnabledFeatures to turn long-path support back off.
        using (var features = engine.Resolve<EnabledFeatures>())
        {
            features.TemporarilyEnableFeature(PackageBuilderFeatureToggles.LongPath);
            Assert.True(PackageBuilderFeatureToggles.IsLongPathSupportEnabled);
        }
        Assert.False(PackageBuilderFeatureToggles.IsLongPathSupportEnabled);
        // Internal logging is stopped before the file is read, as in the next test, so the read
        // sees the finished log, including the preview-feature line.
        engine.Logger.StopInternalLogging();
        Assert.Contains("Enabled preview feature: " + PackageBuilderFeatureToggles.LongPath, File.ReadAllText(Path.Combine(engine.Folder, "internal.log")));
    }

    [Fact]
    public void InternalLogHoldsTheSystemSummary()
    {
        using var engine = new EngineFixture();
        engine.Logger.StopInternalLogging();
        var log = File.ReadAllText(Path.Combine(engine.Folder, "internal.log"));
        Assert.Contains("Internal logging started", log);
        Assert.Contains(PublicStrings.SystemSummary, log);

        // Pruning past the file limit deletes only the engine's own log-* files.
        var archive = Directory.CreateDirectory(Path.Combine(engine.Folder, "ci-log-archive")).FullName;
        // Writes 1001 files, because i runs from 0 through 1000, named data0000.bin to
        // data1000.bin. The {i:0000} format pads the names so they also sort in number order.
        for (var i = 0; i <= 1000; i++)
        {
            File.WriteAllText(Path.Combine(archive, $"data{i:0000}.bin"), "");
        }
        // Restarting internal logging into the crowded folder is what runs the pruning. Its own
        // file is named engine.txt, and no data file matches log-*.
        engine.StartInternalLogging(Path.Combine(archive, "engine.txt"));
        engine.Logger.StopInternalLogging();
        Assert.True(File.Exists(Path.Combine(archive, "data0000.bin")));
        // A bare file name is opened in the working directory.
        var bare = $"internal-{Guid.NewGuid()}.log";
        // A relative name resolves against the process's current directory, not Folder. Dispose
        // deletes only Folder, so the test deletes this file itself.
        engine.StartInternalLogging(bare);
        engine.Logger.StopInternalLogging();
        Assert.Contains("Internal logging started", File.ReadAllText(bare));
        File.Delete(bare);
    }

    [Fact]
    public void RenamingADistributionReachesAWeakListener()
    {
        using var engine = new EngineFixture();
        var package = NewPackage(engine, "First");
        NameChangedEventArgs received = null;
        // The handler is added through the weak event manager, not a direct subscription. If no
        // event arrives, received stays null and the tuple access below throws.
        NameChangedWeakEventManager.AddHandler(package, (s, e) => received = e);

        package.Name = "Second";

        Assert.Equal(("First", "Second"), (received.OldName, received.NewName));
    }

    [Fact]
    public void TargetRootsMapLogicalPathsToStagePaths()
    {
        using var engine = new EngineFixture();
        var mapper = engine.Resolve<ITargetRootDirectoryMapper>();
        var logical = Path.Combine("[ProgramData]", "a", "b.txt");

        // The assertions expect the [ProgramData] prefix to be replaced by a folder under the
        // given stage path, with the rest kept: logical [ProgramData]/a/b.txt ends up under
        // Folder, ending in a/b.txt.
        var stagePath = mapper.GetTargetStagePath(engine.Folder, logical);

        Assert.StartsWith(engine.Folder, stagePath);
        Assert.EndsWith(Path.Combine("a", "b.txt"), stagePath);
        Assert.True(mapper.TargetRootExists(logical));
    }

    [Fact]
    public void ArchitectureSwapMovesRootsBothWays()
    {
        using var engine = new EngineFixture();
        var swapper = engine.Resolve<IArchitectureSwapper>();

        // Under windows_all, the 64-bit Program Files root moves onto the 32-bit one and is listed
        // for removal. Switching back to windows_x64 lists it to add again and needs no moves.
        swapper.Architecture = PackageArchitecture.windows_all;
        Assert.Contains(swapper.RequiredMoves, m => m.Source.LogicalName == "[Program Files (64-bit)]" && m.Destination.LogicalName == "[Program Files (32-bit)]");
        Assert.Contains(swapper.TargetsToRemove, t => t.LogicalName == "[Program Files (64-bit)]");

        swapper.Architecture = PackageArchitecture.windows_x64;
        Assert.Contains(swapper.TargetsToAdd, t => t.LogicalName == "[Program Files (64-bit)]");
        Assert.Empty(swapper.RequiredMoves);
    }

    [Fact]
    public void ChangingAPackageToAnyCpuMovesItsCustomExecutesOff64BitRoots()
    {
        using var engine = new EngineFixture();
        var mapper = engine.Resolve<ITargetRootDirectoryMapper>();
        var package = NewPackage(engine, "Swapped");
        package.Architecture = PackageArchitectureValue.X64;
        var customExecute = engine.Resolve<ICustomExecute>();
        // The custom execute is put on the 64-bit root while the package is X64. Changing the
        // package to All is expected to move it to the 32-bit root, the same move the swapper
        // lists for windows_all.
        customExecute.Root = mapper.RootDirectories.Single(r => r.LogicalName == "[Program Files (64-bit)]");
        package.CustomExecutes = new List<ICustomExecute> { customExecute };

        package.Architecture = PackageArchitectureValue.All;

        Assert.Equal("[Program Files (32-bit)]", package.CustomExecutes.Single().Root.LogicalName);
    }
}
