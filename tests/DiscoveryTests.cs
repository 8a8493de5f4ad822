/*
 * Checks how a solution turns input folders and files into source items and keeps its distribution
 * items attached to them. Discovery scans a discoverable input, files each found item under the
 * folder that directly holds it, and logs counts. Inputs keep the order set by an optional
 * insertion index, and a batch holding a duplicate or an undiscoverable folder is refused.
 * Reassigning or rediscovering an input reconnects items whose files reappear, and deleting an
 * input removes its packaged items. Exclusion rules both filter discovery and are saved in four
 * sections. Helpers make an empty solution, a package from source items, and a lookup by absolute
 * path.
 */
using Autofac.Features.Indexed;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

public class DiscoveryTests
{
    private static ISolution NewSolution(EngineFixture engine)
    {
        var provider = engine.Resolve<ISolutionProvider>();
        provider.NewSolution(true);
        return provider.Solution;
    }

    /// <summary>
    /// Adds each item straight to DistributionItems, installing it to [ProgramData]\Acme under the
    /// source item's name.
    /// </summary>
    private static IPackage AddPackage(EngineFixture engine, ISolution solution, params ISourceItem[] sources)
    {
        var package = (IPackage)engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(IPackage)]("Acme", solution);
        solution.AddDistribution(package);
        var itemFactory = engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>();
        foreach (var source in sources)
        {
            package.DistributionItems.Add(itemFactory(source, Path.Combine("[ProgramData]", "Acme", source.Name)));
        }
        return package;
    }

    /// <summary>
    /// Single throws when the path is absent or appears twice, so each lookup also asserts that the
    /// item exists.
    /// </summary>
    private static ISourceItem Item(ISolution solution, string path) =>
        solution.SourceItems.Single(i => i.AbsolutePath == path);

    [Fact]
    public async Task AddedFolderContentsBecomeSourceItems()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        var a = engine.WriteFile(Path.Combine("in", "a.txt"));
        var b = engine.WriteFile(Path.Combine("in", "lib", "b.txt"));
        var folder = Path.Combine(engine.Folder, "in");

        // Only the folder comes back as an input; its contents are source items reached through
        // DependentItems.
        var added = await solution.AddDiscoverableItemsAsync(new[] { folder }, CancellationToken.None);

        Assert.Equal(folder, Assert.Single(added).AbsolutePath);
        Assert.Equal(added, solution.InputSourceItems);
        // b.txt hangs under its own folder lib rather than the input, while a.txt hangs directly
        // under the input.
        Assert.Contains(b, Item(solution, Path.GetDirectoryName(b)).DependentItems.Select(i => i.AbsolutePath));
        Assert.Contains(a, Item(solution, folder).DependentItems.Select(i => i.AbsolutePath));
        // Below the input there are three items: a.txt, lib and lib\b.txt.
        Assert.Contains("Discovery found 3 new dependencies.", engine.LogText);

        var inserted = new[] { "p.txt", "q.txt", "r.txt" }.Select(n => engine.WriteFile(n)).ToArray();
        // Index 0 inserts the batch before the existing inputs, in the batch's own order.
        await solution.AddDiscoverableItemsAsync(inserted, CancellationToken.None, 0);
        Assert.Equal(inserted.Append(folder), solution.InputSourceItems.Select(i => i.AbsolutePath));
        // A batch refused by an undiscoverable input leaves the inputs as they were.
        var undiscoverable = Path.Combine(engine.Folder, "d");
        // d is never created on disk; it is added as an input without a scan.
        solution.AddUndiscoverableDirectories(new[] { undiscoverable });
        var before = solution.InputSourceItems.ToList();
        engine.WriteFile(Path.Combine("f", "x.txt"));
        // The batch holds a new folder f and the already present d; the call returns null, and f
        // is not added either.
        Assert.Null(await solution.AddDiscoverableItemsAsync(new[] { Path.Combine(engine.Folder, "f"), undiscoverable }, CancellationToken.None));
        Assert.Equal(before, solution.InputSourceItems);
    }

    [Fact]
    public void UndiscoverableDirectoryIsNotScannedAndCannotBeAddedTwice()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        engine.WriteFile(Path.Combine("in", "a.txt"));
        var folder = Path.Combine(engine.Folder, "in");

        // Becomes an input but is never scanned, so a.txt is ignored and the item stays out of
        // SourceItems.
        solution.AddUndiscoverableDirectories(new[] { folder });
        var item = solution.InputSourceItems.Single();
        // A repeat returns a list whose single entry is null and logs the duplicate message
        // followed by the path.
        var again = solution.AddUndiscoverableDirectories(new[] { folder }).Single();

        Assert.False(item.IsDiscoverable);
        Assert.Empty(item.DependentItems);
        Assert.DoesNotContain(item, solution.SourceItems);
        Assert.Null(again);
        Assert.Single(solution.InputSourceItems);
        Assert.Contains(PublicStrings.CannotAddDuplicateDirectories + folder, engine.LogText);

        // Folders added at an index keep their order.
        var last = solution.AddUndiscoverableDirectories(new[] { Path.Combine(engine.Folder, "z") }).Single();
        var batch = new[] { "u", "v" }.Select(n => Path.Combine(engine.Folder, n)).ToArray();
        // Index 1 puts u and v between the first folder and z, which was appended at the end.
        Assert.Equal(batch, solution.AddUndiscoverableDirectories(batch, 1).Select(i => i.AbsolutePath));
        Assert.Equal(new[] { folder }.Concat(batch).Append(last.AbsolutePath), solution.InputSourceItems.Select(i => i.AbsolutePath));
    }

    [Fact]
    public async Task PackagedFilesOfAMovedFolderAreReconnected()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        // main depends on a and b, and a on b too: b is reconnected once.
        engine.WriteFile(Path.Combine("in", "main.hplug"), "a.hplug\n" + Path.Combine("lib", "b.txt"));
        var a = engine.WriteFile(Path.Combine("in", "a.hplug"), Path.Combine("lib", "b.txt"));
        var b = engine.WriteFile(Path.Combine("in", "lib", "b.txt"));
        var c = engine.WriteFile(Path.Combine("in", "lib", "c.txt"));
        var folder = Path.Combine(engine.Folder, "in");
        var input = (await solution.AddDiscoverableItemsAsync(new[] { folder }, CancellationToken.None)).Single();
        // main.hplug is discovered but not packaged; only a, b and c become distribution items.
        var package = AddPackage(engine, solution, Item(solution, a), Item(solution, b), Item(solution, c));
        var inUse = Path.Combine(engine.Folder, "other");
        var undiscoverable = solution.AddUndiscoverableDirectories(new[] { inUse }).Single();

        // other is already an input, so the reassignment is refused with the duplicate message,
        // and the inputs and connections stay as they were.
        await solution.ReassignInputItemAsync(input, inUse, CancellationToken.None);

        Assert.Equal(new[] { input, undiscoverable }, solution.InputSourceItems);
        Assert.Contains(PublicStrings.CannotAddDuplicateDirectories + inUse, engine.LogText);
        Assert.All(package.DistributionItems, i => Assert.True(i.Connected));
        var moved = Path.Combine(engine.Folder, "moved", "in");
        Directory.CreateDirectory(Path.GetDirectoryName(moved));
        // After the folder moves on disk, UpdateConnections on each source item leaves all three
        // packaged items disconnected.
        Directory.Move(folder, moved);
        solution.UpdateConnections(Item(solution, a));
        solution.UpdateConnections(Item(solution, b));
        solution.UpdateConnections(Item(solution, c));
        Assert.Equal(3, solution.GetDisconnectedDistributionItems().Count());

        // Reassigning to the new location reattaches each item to the source item at the same
        // relative path under it, and the input keeps index 0.
        await solution.ReassignInputItemAsync(input, moved, CancellationToken.None);

        Assert.Empty(solution.GetDisconnectedDistributionItems());
        Assert.Equal(
            new[] { Path.Combine(moved, "a.hplug"), Path.Combine(moved, "lib", "b.txt"), Path.Combine(moved, "lib", "c.txt") },
            package.DistributionItems.Select(i => i.SourceItem.AbsolutePath).OrderBy(p => p));
        Assert.Equal(moved, solution.InputSourceItems[0].AbsolutePath);
        Assert.Contains("Discovery automatically reconnected 3 distribution items.", engine.LogText);
    }

    [Fact]
    public async Task DeletingAnInputItemDeletesItsPackagedFiles()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        var a = engine.WriteFile(Path.Combine("in", "a.txt"));
        var input = (await solution.AddDiscoverableItemsAsync(new[] { Path.Combine(engine.Folder, "in") }, CancellationToken.None)).Single();
        var package = AddPackage(engine, solution, Item(solution, a));

        // Removes the input, the source items found under it and the distribution items made from
        // them.
        solution.DeleteInputItem(input);

        Assert.Empty(solution.InputSourceItems);
        Assert.DoesNotContain(a, solution.SourceItems.Select(i => i.AbsolutePath));
        Assert.Empty(package.DistributionItems);
    }

    [Fact]
    public async Task RediscoveryDisconnectsAMissingPackagedFileAndReconnectsItWhenItReturns()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        var a = engine.WriteFile(Path.Combine("in", "a.txt"));
        await solution.AddDiscoverableItemsAsync(new[] { Path.Combine(engine.Folder, "in") }, CancellationToken.None);
        var item = AddPackage(engine, solution, Item(solution, a)).DistributionItems.Single();
        var builder = engine.Resolve<IBuilder>();

        File.Delete(a);
        // Rediscovery rebuilds source items from the inputs into SourceItemsSet, drops the deleted
        // file's item and disconnects its distribution item.
        await builder.DiscoverInputItemsAsync(solution.InputSourceItems, solution.SourceItemsSet, CancellationToken.None);
        Assert.False(item.Connected);
        Assert.DoesNotContain(a, solution.SourceItems.Select(i => i.AbsolutePath));

        File.WriteAllText(a, "back");
        // Once the file is back, the same distribution item is reconnected to the source item now
        // found at that path.
        await builder.DiscoverInputItemsAsync(solution.InputSourceItems, solution.SourceItemsSet, CancellationToken.None);
        Assert.True(item.Connected);
        Assert.Same(Item(solution, a), item.SourceItem);
        Assert.Contains("Discovery automatically reconnected 1 distribution items.", engine.LogText);
    }

    [Fact]
    public async Task ExcludedPathIsLeftOutOfDiscoveryAndRulesAreSaved()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        var kept = engine.WriteFile(Path.Combine("in", "kept.txt"));
        var skipped = engine.WriteFile(Path.Combine("in", "skipped.txt"));
        var exclusions = engine.Resolve<IExclusionInfo>();
        // The path rule "skipped" keeps skipped.txt out of discovery while kept.txt is found.
        exclusions.AddPathMatch("skipped", exclude: true);

        await solution.AddDiscoverableItemsAsync(new[] { Path.Combine(engine.Folder, "in") }, CancellationToken.None);
        var paths = solution.SourceItems.Select(i => i.AbsolutePath).ToList();
        Assert.Contains(kept, paths);
        Assert.DoesNotContain(skipped, paths);
        // The saved form has four section headers, with paths before company products and
        // exclusions before inclusions.
        var lines = SavedMatchLines(exclusions);
        Assert.Equal(
            new[] { "[Exclude Paths]", "[Include Paths]", "[Exclude Company Products]", "[Include Company Products]" },
            lines.Where(l => l.EndsWith(" Paths]") || l.EndsWith(" Products]")));
        // The start loaded the defaults once; discovery keeps the caller's rule beside them.
        Assert.Contains("skipped", lines);
        Assert.Single(lines, "Microsoft, Office");

        // Loading the defaults replaces every rule, inclusions too, and a discovery adds none.
        exclusions.AddPathMatch("mine_", exclude: false);
        exclusions.LoadDefaultMatches();
        // A single file is added as an input; the checks then show that discovery did not bring
        // back the replaced rules.
        await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile(Path.Combine("more", "a.txt")) }, CancellationToken.None);
        lines = SavedMatchLines(exclusions);
        Assert.DoesNotContain("skipped", lines);
        Assert.DoesNotContain("mine_", lines);
        Assert.Single(lines, "Microsoft, Office");
    }

    /// <summary>
    /// Saves to a StringWriter and splits on Environment.NewLine, one entry per saved line; a
    /// trailing newline leaves an empty last entry.
    /// </summary>
    private static string[] SavedMatchLines(IExclusionInfo exclusions)
    {
        var writer = new StringWriter();
        exclusions.SaveMatchStrings(writer);
        return writer.ToString().Split(Environment.NewLine);
    }
}
