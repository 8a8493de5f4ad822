/*
 * Covers solutions end to end. A solution is created, saved to a .pbs file and loaded back with
 * its distributions, items, feeds and products. The tests also cover schema export, grouping and
 * versioning of distributions, which products each feed accepts, moving distribution items along
 * with inclusion counts and drop rules, and loading unknown plugin settings. Models come from
 * Autofac keyed factories resolved as IIndex. Distributions and feeds are keyed by interface, and
 * products by the concrete feed class. Each NewSolution call replaces provider.Solution, and
 * TrySaveSolution writes whichever solution is current.
 */
using AutoMapper;
using Autofac.Features.Indexed;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

public class SolutionTests
{
    /// <summary>
    /// Returns the provider's current solution after replacing it. Callers that ignore the result
    /// still rely on provider.Solution now being this new one.
    /// </summary>
    private static ISolution NewSolution(EngineFixture engine)
    {
        var provider = engine.Resolve<ISolutionProvider>();
        provider.NewSolution(true);
        return provider.Solution;
    }

    /// <summary>
    /// Distribution factories are keyed by the interface, IPackage or ISourceDistribution. The
    /// result is listed in the solution only after AddDistribution, as the loose package later
    /// shows.
    /// </summary>
    private static IDistribution NewDistribution<T>(EngineFixture engine, ISolution solution, string name) where T : IDistribution =>
        engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(T)](name, solution);

    private static IFeed NewFeed<T>(EngineFixture engine, ISolution solution, string name) where T : IFeed =>
        engine.Resolve<IIndex<Type, Func<string, ISolution, IFeed>>>()[typeof(T)](name, solution);

    /// <summary>
    /// Product factories are keyed by the concrete feed class, LocalFeed or PackageInstaller, and
    /// that key picks which kind of product wraps the package.
    /// </summary>
    private static IProduct NewProduct<TFeed>(EngineFixture engine, IPackage package) where TFeed : IFeed =>
        engine.Resolve<IIndex<Type, Func<IPackage, IProduct>>>()[typeof(TFeed)](package);

    [Fact]
    public void NewSolutionIsNamedAndHasNoSaveLocation()
    {
        using var engine = new EngineFixture();
        var provider = engine.Resolve<ISolutionProvider>();

        provider.NewSolution();

        Assert.Equal(PublicStrings.NewSolutionName, provider.Solution.Name);
        // A new solution has not been saved, so it has no save location yet.
        Assert.False(provider.HasSaveLocation);
    }

    [Fact]
    public async Task SavedSolutionOpensAsTheSameModelAndDropsItemsUnderUnknownRoots()
    {
        using var engine = new EngineFixture();
        var provider = engine.Resolve<ISolutionProvider>();
        // Made on the same provider, so this is the solution written to demo.pbs.
        var solution = NewSolution(engine);
        // With the mode off, each distribution is expected to get a group of its own, which the
        // group check after loading relies on.
        solution.TestStandMode = false;
        // Discovery returns the source items it added; Single expects exactly the one readme.
        var input = (await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile(Path.Combine("in", "readme.txt")) }, CancellationToken.None)).Single();
        var package = (IPackage)NewDistribution<IPackage>(engine, solution, "Tool");
        package.PackageName = "acme-tool";
        package.OutputDirectory = Path.Combine(engine.Folder, "out");
        package.AddPackageRelationship(engine.Resolve<IMapper>().Map<IPackageRelationship>("acme-missing (>= 1.0.0)"));
        solution.AddDistribution(package);
        solution.AddDistribution(NewDistribution<ISourceDistribution>(engine, solution, "Sources"));
        solution.AddDistribution(NewDistribution<ISourceDistribution>(engine, solution, "Docs"));
        var destination = Path.Combine("[ProgramData]", "Acme", "readme.txt");
        // Creates a file item that maps the readme to [ProgramData]/Acme/readme.txt and moves it
        // into the package. After loading it must come back connected to the same source path.
        engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>()(input, destination).MoveToDistribution(package);
        var feed = NewFeed<ILocalFeed>(engine, solution, "Repo");
        var installer = NewFeed<IPackageInstaller>(engine, solution, "Installer");
        solution.Feeds.Add(feed);
        solution.Feeds.Add(installer);
        // Each feed gets a product of its own kind for the same package. After loading, both
        // products must point at the loaded package object itself.
        feed.AddProduct(NewProduct<LocalFeed>(engine, package));
        installer.AddProduct(NewProduct<PackageInstaller>(engine, package));
        // The on-disk product takes the folder that holds Install.exe, not the file path.
        var onDisk = Path.GetDirectoryName(engine.WriteFile(Path.Combine("extra", "Install.exe")));
        installer.AddProduct(engine.Resolve<Func<string, IOnDiskInstallerProduct>>()(onDisk));
        var path = Path.Combine(engine.Folder, "demo.pbs");

        // On failure, the out value carries the reason, and it becomes the assertion message.
        Assert.True(provider.TrySaveSolution(path, out var failure), failure);
        var result = await provider.TryLoadSolutionAsync(path);

        Assert.Empty(result.Warnings);
        var loaded = provider.Solution;
        Assert.False(loaded.TestStandMode);
        // The distributions keep the order they were added in through save and load.
        Assert.Equal(new[] { "Tool", "Sources", "Docs" }, loaded.Distributions.Select(d => d.Name));
        var loadedPackage = Assert.IsAssignableFrom<IPackage>(loaded.Distributions[0]);
        Assert.Equal(("Tool", "acme-tool"), (loadedPackage.Name, loadedPackage.PackageName));
        // Compared through GetOutputDirectoryFullPath, which turns the loaded value back into a
        // full path, so the form stored in the file may differ from the one that was set.
        Assert.Equal(package.OutputDirectory, engine.Resolve<IDirectoryManager>().GetOutputDirectoryFullPath(loadedPackage));
        // acme-missing matches no package. The load logs the reference and does not add it to
        // Warnings, which stays empty.
        Assert.Contains("references the missing package 'acme-missing'", engine.LogText);
        var item = Assert.Single(loadedPackage.DistributionItems);
        Assert.Equal((destination, true, input.AbsolutePath), (item.DestinationRelativePath, item.Connected, item.SourceItem.AbsolutePath));
        // With the mode off, each group holds one distribution, and the groups follow the order of
        // Distributions.
        Assert.Equal(loaded.Distributions, loaded.DistributionGroups.Select(g => Assert.Single(g.Distributions)));
        Assert.Equal(new[] { "Repo", "Installer" }, loaded.Feeds.Select(f => f.Name));
        Assert.Equal(new[] { typeof(LocalFeed), typeof(PackageInstaller) }, loaded.Feeds.Select(f => f.GetType()));
        Assert.All(loaded.Feeds, f => Assert.Same(loadedPackage, Assert.IsAssignableFrom<IPackageProduct>(f.Products.First()).Package));
        // Skip(1) passes over the package product that was added first, leaving the on-disk
        // product.
        Assert.Equal(onDisk, Assert.IsAssignableFrom<IOnDiskInstallerProduct>(Assert.Single(loaded.Feeds[1].Products.Skip(1))).Path);

        // An output folder beside a root, or one that repeats the root's text, set before the
        // first save, opens as it was saved.
        var bob = Path.Combine(engine.Folder, "bob");
        // Adds a source root [Bob] at Folder/bob, so the output paths below can be tested against
        // its text.
        engine.Resolve<ISourceRootDirectoryMapper>().AddRootDirectories(new[] { new RootDirectory("[Bob]", bob) });
        // Folder/bob plus "by" gives Folder/bobby, a sibling that starts with the root's text but
        // is not inside the root, so it must not be saved as [Bob]by. The second path is inside
        // the root and repeats the root's full text after x. Both must load back unchanged.
        foreach (var output in new[] { bob + "by", Path.Combine(bob, "x") + bob + "-out" })
        {
            var unsaved = NewSolution(engine);
            unsaved.AddDistribution(NewDistribution<IPackage>(engine, unsaved, "Tool"));
            unsaved.Distributions[0].OutputDirectory = output;
            var saved = Path.Combine(engine.Folder, "output.pbs");
            Assert.True(provider.TrySaveSolution(saved, out _));
            Assert.DoesNotContain("[Bob]by", File.ReadAllText(saved));
            // Each pass overwrites output.pbs and loads it, so provider.Solution is the solution
            // just loaded.
            await provider.TryLoadSolutionAsync(saved);
            Assert.Equal(output, engine.Resolve<IDirectoryManager>().GetOutputDirectoryFullPath((IPackage)provider.Solution.Distributions[0]));
        }

        // Renames the root in the saved file to [Nowhere], which is not known. The load warns with
        // that name and drops the item under it, leaving the package with no items.
        File.WriteAllText(path, File.ReadAllText(path).Replace("[ProgramData]", "[Nowhere]"));
        result = await provider.TryLoadSolutionAsync(path);

        Assert.Contains(result.Warnings, w => w.Contains("[Nowhere]"));
        Assert.Empty(provider.Solution.Distributions[0].DistributionItems);

        var other = Path.Combine(engine.Folder, "other.pbs");
        NewSolution(engine);
        Assert.True(provider.TrySaveSolution(other, out _));
        // Entries are counted first, so only entries from the next load are checked. other.pbs has
        // no acme-missing relationship, so any such message would have to come from the earlier
        // solution.
        var logged = engine.Logger.LogEntries.Count;
        await provider.TryLoadSolutionAsync(other);
        Assert.DoesNotContain(engine.Logger.LogEntries.Skip(logged), e => e.ToString().Contains("acme-missing"));

        // A feed's package that is not among the distributions reads relative paths against the
        // solution's folder.
        var looseSolution = NewSolution(engine);
        var looseInput = (await looseSolution.AddDiscoverableItemsAsync(new[] { engine.WriteFile(Path.Combine("in", "loose.txt")) }, CancellationToken.None)).Single();
        var loose = (IPackage)NewDistribution<IPackage>(engine, looseSolution, "Loose");
        engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>()(looseInput, destination).MoveToDistribution(loose);
        var looseFeed = NewFeed<ILocalFeed>(engine, looseSolution, "Repo");
        looseSolution.Feeds.Add(looseFeed);
        looseFeed.AddProduct(NewProduct<LocalFeed>(engine, loose));
        Assert.True(provider.TrySaveSolution(other, out _));
        // Strips Folder and its separator from every path in the file. The paths become relative
        // to the solution's folder, which is Folder itself.
        File.WriteAllText(other, File.ReadAllText(other).Replace(engine.Folder + Path.DirectorySeparatorChar, ""));
        await provider.TryLoadSolutionAsync(other);
        // The loose package was never added to the distributions, so it is reached only through
        // the feed's one product.
        var looseProduct = (IPackageProduct)Assert.Single(Assert.Single(provider.Solution.Feeds).Products);
        Assert.Equal(looseInput.AbsolutePath, Assert.Single(looseProduct.Package.DistributionItems).SourceItem.AbsolutePath);
    }

    [Fact]
    public void ExportedSchemaDescribesSolutionAndPackage()
    {
        using var engine = new EngineFixture();
        // Fills the target with 1 << 20 = 1,048,576 'x' characters first. The checks then show
        // that the export replaces the whole content: leftover text after the schema would make
        // XDocument.Load fail.
        var path = engine.WriteFile("solution.xsd", new string('x', 1 << 20));

        engine.Resolve<ISolutionXmlSerializationService>().ExportSchema(path);

        var schema = File.ReadAllText(path);
        Assert.Contains("complexType name=\"Solution\"", schema);
        Assert.Contains("complexType name=\"Package\"", schema);
        Assert.Equal("schema", System.Xml.Linq.XDocument.Load(path).Root.Name.LocalName);
    }

    [Fact]
    public void DistributionsShareAGroupVersionUpRelateAndReportBadNames()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        var package = (IPackage)NewDistribution<IPackage>(engine, solution, "Tool");
        var sources = NewDistribution<ISourceDistribution>(engine, solution, "Sources");
        solution.AddDistribution(package);
        solution.AddDistribution(sources);
        // A new solution starts in the mode where distributions share one group, so both land in
        // the single group.
        Assert.Equal(new[] { package, sources }, Assert.Single(solution.DistributionGroups).Distributions);
        // Delete removes the distribution from the solution's list and from its group.
        sources.Delete();
        Assert.Equal(new[] { package }, solution.Distributions);
        Assert.Equal(new[] { package }, Assert.Single(solution.DistributionGroups).Distributions);
        // Out of that mode, a group shared while it was on stays for the distributions left in it.
        var docs = NewDistribution<ISourceDistribution>(engine, solution, "Docs");
        solution.AddDistribution(docs);
        solution.TestStandMode = false;
        docs.Delete();
        Assert.Equal(new[] { package }, Assert.Single(solution.DistributionGroups).Distributions);

        package.Version = "1.2.3.4";
        package.IncrementVersion();
        Assert.Equal("1.2.3.5", package.Version);
        package.AutoIncrementVersion = AutoIncrementVersionNumber.Update;
        package.IncrementVersion();
        Assert.Equal("1.2.4.0", package.Version);

        // The mapper parses "name (>= version)" text into a relationship, with ">=" becoming
        // LaterOrEqual.
        var relationship = engine.Resolve<IMapper>().Map<IPackageRelationship>("acme-tool (>= 1.2.3)");
        Assert.Equal(("acme-tool", Constraint.LaterOrEqual, "1.2.3"), (relationship.PackageName, relationship.Constraint, relationship.Version));
        relationship.Package = package;
        package.Name = "Renamed";
        // Once it is linked to a package, the relationship's display name follows that package's
        // Name, not the parsed name.
        Assert.Equal("Renamed", relationship.DisplayName);

        package.PackageName = "acme-tool";
        package.Synopsis = "A tool.";
        package.RefreshErrors();
        // With a valid name and synopsis, RefreshErrors leaves no errors. Setting "Bad Name" then
        // raises an error under PackageName without another refresh.
        Assert.Empty(package.GetAllErrors());
        package.PackageName = "Bad Name";
        Assert.NotEmpty(package.GetAllErrors()[nameof(IPackage.PackageName)]);
    }

    [Fact]
    public void FeedsTakeOnlyTheirOwnProductKindsAndLetGoOfDeletedOnes()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        var package = (IPackage)NewDistribution<IPackage>(engine, solution, "Tool");
        solution.AddDistribution(package);
        var feed = NewFeed<ILocalFeed>(engine, solution, "Repo");
        var installer = NewFeed<IPackageInstaller>(engine, solution, "Installer");
        solution.Feeds.Add(feed);
        solution.Feeds.Add(installer);

        // A feed refuses a product made for the other feed kind, and refuses a second product for
        // the same package, returning false. The package lists the two feeds that accepted it, in
        // the order they accepted.
        Assert.False(installer.AddProduct(NewProduct<LocalFeed>(engine, package)));
        Assert.False(feed.AddProduct(NewProduct<PackageInstaller>(engine, package)));
        Assert.True(feed.AddProduct(NewProduct<LocalFeed>(engine, package)));
        Assert.False(feed.AddProduct(NewProduct<LocalFeed>(engine, package)));
        Assert.True(installer.AddProduct(NewProduct<PackageInstaller>(engine, package)));
        Assert.Equal(new[] { feed, installer }, package.Feeds);

        // A product given another package relays that package's changes, not the old one's.
        var product = (IPackageProduct)installer.Products.Single();
        var other = (IPackage)NewDistribution<IPackage>(engine, solution, "Other");
        // After the product gets another package, renaming the old package must raise nothing,
        // while renaming the new one raises Name on the product.
        product.Package = other;
        var changed = new List<string>();
        product.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        package.Name = "Old";
        Assert.Empty(changed);
        other.Name = "New";
        Assert.Contains(nameof(IProduct.Name), changed);
        // Gives the product its first package back, so the deletions below act on it.
        product.Package = package;

        // Deleting a feed removes it from the solution and from the package's Feeds. Deleting the
        // package then removes its product from the remaining feed.
        solution.DeleteFeed(feed);
        Assert.Equal(new[] { installer }, solution.Feeds);
        Assert.Equal(new[] { installer }, package.Feeds);
        package.Delete();
        Assert.Empty(installer.Products);
    }

    [Fact]
    public async Task DistributionItemsMoveBetweenDistributionsAndProtectedDirectoriesRefuseDrops()
    {
        using var engine = new EngineFixture();
        var solution = NewSolution(engine);
        // The inclusion count of this source item tracks how many distributions hold a file item
        // for it.
        var input = (await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile("readme.txt") }, CancellationToken.None)).Single();
        var first = NewDistribution<IPackage>(engine, solution, "First");
        var second = NewDistribution<ISourceDistribution>(engine, solution, "Second");
        solution.AddDistribution(first);
        solution.AddDistribution(second);
        var root = engine.Resolve<ITargetRootDirectoryMapper>().FindTargetRoot("[ProgramData]");
        // The root item, directory item and file item come from separate factories. The directory
        // and file destinations nest under the root's logical name.
        var rootItem = engine.Resolve<Func<ITargetRootDirectory, IDistribution, IDistributionRootDirectoryItem>>()(root, first);
        var directory = engine.Resolve<Func<string, string, IDistributionDirectoryItem>>()("Acme", Path.Combine(root.LogicalName, "Acme"));
        var file = engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>()(input, Path.Combine(root.LogicalName, "Acme", "readme.txt"));
        Assert.Equal((root.LogicalName, first), (rootItem.DestinationRelativePath, rootItem.OwnerDistribution));

        directory.MoveToDistribution(first);
        file.MoveToDistribution(first);
        // The second move takes the file out of first, leaving only the directory there. The count
        // stays at 1, not 2.
        file.MoveToDistribution(second);

        Assert.Equal(new IDistributionItem[] { directory }, first.DistributionItems);
        Assert.Same(second, file.OwnerDistribution);
        Assert.Equal(1, input.DistributionInclusionCount);
        // Deleting the file item brings the count back to 0.
        file.Delete();
        Assert.Empty(second.DistributionItems);
        Assert.Equal(0, input.DistributionInclusionCount);
        // Replacing an item by index, or clearing the items, keeps the count.
        second.DistributionItems.Add(file);
        // Replacing index 0 with a directory item lowers the count, putting the file back raises
        // it, and Clear lowers it again. Setting and clearing the list keep the count as Delete
        // does.
        second.DistributionItems[0] = engine.Resolve<Func<string, string, IDistributionDirectoryItem>>()("Docs", Path.Combine(root.LogicalName, "Docs"));
        Assert.Equal(0, input.DistributionInclusionCount);
        second.DistributionItems[0] = file;
        Assert.Equal(1, input.DistributionInclusionCount);
        second.DistributionItems.Clear();
        Assert.Equal(0, input.DistributionInclusionCount);

        var drops = engine.Resolve<IDropBehaviorOverrides>();
        Assert.True(drops.AllowDrop(directory.DestinationRelativePath));
        // A path under Protected is refused. ProtectedOther only starts with the same text and is
        // allowed, so matching is expected to use whole folder names.
        Assert.False(drops.AllowDrop(Path.Combine(root.LogicalName, "Protected", "a.txt")));
        Assert.True(drops.AllowDrop(Path.Combine(root.LogicalName, "ProtectedOther", "a.txt")));
    }

    [Fact]
    public async Task UnknownPluginSettingOfAnUnknownTypeStillLoadsWithAWarning()
    {
        using var engine = new EngineFixture();
        var provider = engine.Resolve<ISolutionProvider>();
        NewSolution(engine);
        var path = Path.Combine(engine.Folder, "plugins.pbs");
        Assert.True(provider.TrySaveSolution(path, out _));
        // Rewrites the saved plugin setting to a name and a value type that no loaded plugin
        // knows, and marks it as holding non-default values.
        File.WriteAllText(path, File.ReadAllText(path)
            .Replace("<Name>Test plugin setting</Name>", "<Name>Gone plugin setting</Name>")
            .Replace("<HasDefaultValues>true</HasDefaultValues>", "<HasDefaultValues>false</HasDefaultValues>")
            .Replace("i:type=\"DialogConfigurationOptionValue\"", "i:type=\"GonePluginValue\""));

        var result = await provider.TryLoadSolutionAsync(path);

        // The load still succeeds and names the unknown setting in a warning.
        Assert.True(result.Success);
        Assert.Contains(result.Warnings, w => w.Contains("Gone plugin setting"));
    }
}
