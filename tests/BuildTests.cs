/*
 * Drives the builder end to end inside an EngineFixture, whose folder holds the inputs, the saved
 * solution and every build output. Two helpers create a new solution with one package and turn
 * written files into distribution items under [ProgramData]\Acme. A third opens a built package
 * file and returns the text of each file in its data.tar.gz. One test analyzes a package with no
 * files and a name containing a space. The other fills a package, adds a source distribution and
 * two feeds, builds everything, checks the outputs and log, then cleans and checks they are gone.
 */
using System.Formats.Tar;
using System.IO.Compression;
using System.Text;
using Autofac.Features.Indexed;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

public class BuildTests
{
    /// <summary>
    /// Lets calls pass None; it is never cancelled.
    /// </summary>
    private static readonly CancellationToken None = CancellationToken.None;

    private static (ISolution, IPackage) NewSolutionWithPackage(EngineFixture engine, string packageName)
    {
        // NewSolution(true) replaces the provider's solution, and demo.pbs is saved in the fixture
        // folder, where the build test later finds Packages, LocalRepositories and the other
        // output folders.
        var provider = engine.Resolve<ISolutionProvider>();
        provider.NewSolution(true);
        provider.Solution.SaveLocation = Path.Combine(engine.Folder, "demo.pbs");
        // The package comes from an Autofac keyed index of factories chosen by typeof(IPackage).
        // Its display name "Acme Demo" later names its staging folder, while the built file takes
        // PackageName.
        var package = (IPackage)engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(IPackage)]("Acme Demo", provider.Solution);
        package.PackageName = packageName;
        package.Synopsis = "Acme demo";
        provider.Solution.AddDistribution(package);
        return (provider.Solution, package);
    }

    private static async Task<IDistributionItem> AddFileAsync(EngineFixture engine, ISolution solution, IDistribution distribution, string name)
    {
        // Writes input\<name> with its own name as its text, so package contents can be compared
        // with the name. Single throws if discovery returns any other count than one.
        var sourceItem = (await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile(Path.Combine("input", name), name) }, None)).Single();
        // Installs the file to [ProgramData]\Acme\<name> inside the given distribution.
        var item = engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>()(sourceItem, Path.Combine("[ProgramData]", "Acme", name));
        item.MoveToDistribution(distribution);
        return item;
    }

    /// <summary>
    /// The files in a package's data.tar.gz, by path, with their text. A package file is an ar
    /// archive: an 8-byte magic, then members each behind a 60-byte header whose size field
    /// starts at 48.
    /// </summary>
    private static Dictionary<string, string> DataOfPackageFile(string packageFile)
    {
        var bytes = File.ReadAllBytes(packageFile);
        // Starts past the 8-byte magic; each pass reads a member's 16-byte name, dropping padding
        // and a trailing '/', until it is data.tar.gz.
        var offset = 8;
        while (Encoding.ASCII.GetString(bytes, offset, 16).Trim().TrimEnd('/') != "data.tar.gz")
        {
            // Steps over the 60-byte header and the decimal size, then to an even offset because
            // members are 2-byte aligned: a 5-byte member at 72 ends at 137, so the next header
            // starts at 138.
            offset += 60 + int.Parse(Encoding.ASCII.GetString(bytes, offset + 48, 10));
            offset += offset % 2;
        }
        var size = int.Parse(Encoding.ASCII.GetString(bytes, offset + 48, 10));
        // The MemoryStream covers only this member's bytes, which gunzip into the tar stream.
        using var tar = new TarReader(new GZipStream(new MemoryStream(bytes, offset + 60, size), CompressionMode.Decompress));
        var files = new Dictionary<string, string>();
        for (var entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
        {
            // Directory entries have no data stream and are left out. GetRelativePath turns names
            // such as ./ProgramData/Acme/x into platform-separated relative paths that match the
            // Path.Combine keys used by the assertions.
            if (entry.DataStream != null)
            {
                files[Path.GetRelativePath(".", entry.Name)] = new StreamReader(entry.DataStream).ReadToEnd();
            }
        }
        return files;
    }

    [Fact]
    public async Task AnalyzingAnEmptyPackageWithABadNameLogsBothErrors()
    {
        using var engine = new EngineFixture();
        // No files are added, and the name has a space. Analysis must log both errors, and the
        // build then returns BuildDeployError.
        var (solution, _) = NewSolutionWithPackage(engine, "Bad Name");
        var builder = engine.Resolve<IBuilder>();

        await builder.AnalyzeDistributionGroupsAndFeedsAsync(solution.DistributionGroups, None);

        Assert.Contains(engine.Logger.Errors, e => e.ErrorCode == MessageMetadata.PackageWithNoFiles.MessageCode);
        Assert.Contains(engine.Logger.Errors, e => e.ErrorCode == MessageMetadata.PackageValidationErrorsFound.MessageCode);
        Assert.Equal(ExitCode.BuildDeployError, await builder.BuildDistributionGroupsAsync(solution.DistributionGroups, None));
    }

    [Fact]
    public async Task BuildSolutionBuildsPackagesThenFeedsAndCleanRemovesThem()
    {
        using var engine = new EngineFixture();
        var (solution, package) = NewSolutionWithPackage(engine, "acme-demo");
        var readme = await AddFileAsync(engine, solution, package, "readme.txt");
        await AddFileAsync(engine, solution, package, "tool.exe");
        // A folder added with a trailing separator keeps its files' names whole.
        engine.WriteFile(Path.Combine("data", "alpha.txt"), "alpha");
        engine.WriteFile(Path.Combine("data", "sub", "beta.txt"), "beta");
        // Returns the folder's input item, which is mapped to [ProgramData]\Acme\data, so
        // alpha.txt and sub\beta.txt land beneath it.
        var folder = solution.AddUndiscoverableDirectories(new[] { Path.Combine(engine.Folder, "data") + Path.DirectorySeparatorChar }).Single();
        engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>()(folder, Path.Combine("[ProgramData]", "Acme", "data")).MoveToDistribution(package);
        // Two items differing only in case stage once, also with prebuild analysis off.
        await AddFileAsync(engine, solution, package, "A.txt");
        var lower = (await solution.AddDiscoverableItemsAsync(new[] { engine.WriteFile(Path.Combine("input", "a.txt"), "a.txt") }, None)).Single();
        // Its destination differs from A.txt's only in case (acme vs Acme, a vs A); the data check
        // expects exactly one matching entry.
        engine.Resolve<Func<ISourceItem, string, IDistributionFileItem>>()(lower, Path.Combine("[ProgramData]", "acme", "a.txt")).MoveToDistribution(package);
        package.PrebuildAnalysisEnabled = false;
        // Never added to the solution; it only serves as the target of a Recommends relationship.
        // AutoMapper builds that relationship from its text form, and its relation and package are
        // then set explicitly.
        var installedExtra = (IPackage)engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(IPackage)]("Extra", solution);
        (installedExtra.PackageName, installedExtra.Version) = ("acme-extra", "5.0.0");
        var recommends = engine.Resolve<AutoMapper.IMapper>().Map<IPackageRelationship>("acme-extra (= 5.0.0)");
        (recommends.Relation, recommends.Package) = (Relation.Recommends, installedExtra);
        package.AddPackageRelationship(recommends);
        var customExecute = engine.Resolve<ICustomExecute>();
        // Runs tool.exe, one of the package's files, at install from the [ProgramData] root; the
        // instructions file is expected to name it.
        customExecute.Root = engine.Resolve<ITargetRootDirectoryMapper>().FindTargetRoot("[ProgramData]");
        customExecute.ExeName = "tool.exe";
        customExecute.Step = StepType.Install;
        package.CustomExecutes.Add(customExecute);
        // Points at the readme item; the shortcut's .lnk name must also appear in the
        // instructions.
        var shortcut = engine.Resolve<Func<string, string, IDistributionShortcutItem>>()("Readme", Path.Combine("[ProgramData]", "Acme", "Readme.lnk"));
        shortcut.Target = readme;
        shortcut.MoveToDistribution(package);
        var sourceDistribution = engine.Resolve<IIndex<Type, Func<string, ISolution, IDistribution>>>()[typeof(ISourceDistribution)]("Acme Source", solution);
        solution.AddDistribution(sourceDistribution);
        await AddFileAsync(engine, solution, sourceDistribution, "notes.txt");
        // Feeds are made by interface type but products by concrete type. Both feeds wrap the same
        // package and are built because solution.Feeds is passed to BuildSolutionAsync.
        var feedFactories = engine.Resolve<IIndex<Type, Func<string, ISolution, IFeed>>>();
        var productFactories = engine.Resolve<IIndex<Type, Func<IPackage, IProduct>>>();
        var feed = feedFactories[typeof(ILocalFeed)]("Repo", solution);
        feed.AddProduct(productFactories[typeof(LocalFeed)](package));
        var installer = feedFactories[typeof(IPackageInstaller)]("Installer", solution);
        installer.AddProduct(productFactories[typeof(PackageInstaller)](package));
        solution.Feeds.Add(feed);
        solution.Feeds.Add(installer);
        var builder = engine.Resolve<IBuilder>();

        Assert.Equal(ExitCode.Success, await builder.BuildSolutionAsync(solution.DistributionGroups, solution.Feeds, None));

        var fileName = "acme-demo_1.0.0.0_windows_all.nipkg";
        var built = await engine.Resolve<IPackageManagerWrapper<IPackage, IFeed>>().GetPackageMetadataFromFileAsync(Path.Combine(engine.Folder, "Packages", fileName), None);
        Assert.Equal(("acme-demo", "1.0.0.0", "windows_all", "Acme demo"), (built.PackageName, built.Version, built.Architecture, built.Synopsis));
        var data = DataOfPackageFile(Path.Combine(engine.Folder, "Packages", fileName));
        Assert.Equal("readme.txt", data[Path.Combine("ProgramData", "Acme", "readme.txt")]);
        Assert.Equal("tool.exe", data[Path.Combine("ProgramData", "Acme", "tool.exe")]);
        Assert.Equal("beta", data[Path.Combine("ProgramData", "Acme", "data", "sub", "beta.txt")]);
        Assert.Equal("alpha", data[Path.Combine("ProgramData", "Acme", "data", "alpha.txt")]);
        Assert.Single(data.Keys, k => k.Equals(Path.Combine("ProgramData", "Acme", "A.txt"), StringComparison.OrdinalIgnoreCase));
        Assert.Contains("tool.exe", data["instructions"]);
        Assert.Contains("Readme.lnk", data["instructions"]);
        Assert.True(File.Exists(Path.Combine(engine.Folder, "SourceDistributions", "Acme Source", "ProgramData", "Acme", "notes.txt")));
        // The local feed holds a copy of the package file and a Packages index with its control
        // stanza.
        Assert.True(File.Exists(Path.Combine(engine.Folder, "LocalRepositories", "Repo", fileName)));
        Assert.Contains("Package: acme-demo", File.ReadAllText(Path.Combine(engine.Folder, "LocalRepositories", "Repo", "Packages")));
        Assert.True(File.Exists(Path.Combine(engine.Folder, "PackageInstallers", "Installer", fileName)));
        // Four successes; the solution holds two distributions and two feeds.
        Assert.Contains($"{UserInitiatedActionConverter.GetAction(UserInitiatedAction.BuildSolution)}: 4 Succeeded, 0 Failed, 0 Canceled", engine.LogText);

        Assert.Equal(ExitCode.Success, await builder.CleanDistributionGroupsAndFeedsAsync(solution.DistributionGroups, solution.Feeds, None));
        // Clean removes ProcessingStage, the package's staging folder named by its display name,
        // each output folder, and the built package file.
        Assert.All(new[] { "ProcessingStage", Path.Combine("Packages", "Acme Demo"), Path.Combine("SourceDistributions", "Acme Source"), Path.Combine("LocalRepositories", "Repo"), Path.Combine("PackageInstallers", "Installer") },
            d => Assert.False(Directory.Exists(Path.Combine(engine.Folder, d))));
        Assert.False(File.Exists(Path.Combine(engine.Folder, "Packages", fileName)));
    }
}
