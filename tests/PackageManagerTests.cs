/*
 * Tests the package manager layer. IPackagesCache reads installed and available packages from a
 * package manager home. A staged folder is packed, and its control data is read back from the
 * package file. Versions are compared, and copying a package that no feed holds is checked. Only
 * the first test changes the process-wide home variable, and it restores the previous value in
 * finally, so later tests see the environment as it was.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.ErrorCodes;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

/// <summary>
/// The package manager reads its feeds and installed list from PACKAGE_MANAGER_HOME, which is
/// process-wide: the tests that set it stay in this class, so they never run at once.
/// </summary>
public class PackageManagerTests
{
    [Fact]
    public async Task PackagesComeFromThePackageManagerHome()
    {
        using var engine = new EngineFixture();
        // The installed list uses control-file fields. Its Depends line has two entries, in this
        // order: '>>' is expected to parse as StrictlyLater and '>=' as LaterOrEqual, and the
        // tuple comparison below checks both.
        var installedList = engine.WriteFile(Path.Combine("home", "installed"), "Package: acme-tool\nVersion: 1.2.10\nArchitecture: windows_all\nDepends: acme-base (>> 1.0.0), acme-lib (>= 2.0)\n");
        // feeds/main/Packages is the feed index under the home. Its one entry is expected to be
        // the single available package.
        engine.WriteFile(Path.Combine("home", "feeds", "main", "Packages"), "Package: acme-lib\nVersion: 2.0\nArchitecture: windows_x64\nFilename: acme-lib_2.0_windows_x64.nipkg\n");
        var previousHome = Environment.GetEnvironmentVariable(PackageManager.HomeVariable);
        Environment.SetEnvironmentVariable(PackageManager.HomeVariable, Path.Combine(engine.Folder, "home"));
        try
        {
            var cache = engine.Resolve<IPackagesCache>();

            // Assert.Single both checks that there is exactly one entry and returns it for the
            // field checks below.
            var installed = Assert.Single(await cache.GetInstalledPackagesAsync(CancellationToken.None));
            var available = Assert.Single(await cache.GetAvailablePackagesAsync(CancellationToken.None));

            Assert.Equal(("acme-tool", "1.2.10"), (installed.PackageName, installed.Version));
            Assert.Equal(
                new[] { (Relation.Depends, "acme-base", Constraint.StrictlyLater, "1.0.0"), (Relation.Depends, "acme-lib", Constraint.LaterOrEqual, "2.0") },
                installed.PackageRelationships.Select(r => (r.Relation, r.PackageName, r.Constraint, r.Version)));
            Assert.Equal(("acme-lib", "windows_x64"), (available.PackageName, available.Architecture));

            // ClearCache is called before the read again, so the appended acme-late entry comes
            // from a fresh read of the installed list rather than from the earlier result.
            File.AppendAllText(installedList, "\nPackage: acme-late\nVersion: 1.0.0\nArchitecture: windows_all\n");
            cache.ClearCache();
            Assert.Contains("acme-late", (await cache.GetInstalledPackagesAsync(CancellationToken.None)).Select(p => p.PackageName));

            // Two callers at once: the retrieval runs with the token of the caller that started it.
            cache.ClearCache();
            // The second call carries a token that is already cancelled. The first call started
            // the shared retrieval with CancellationToken.None, so both awaits are expected to
            // finish with equal results instead of the second one throwing.
            var first = cache.GetInstalledPackagesAsync(CancellationToken.None);
            var second = cache.GetInstalledPackagesAsync(new CancellationToken(true));
            Assert.Equal(await first, await second);
        }
        finally
        {
            // Runs even when an assertion fails, because the variable is process-wide. If it had
            // no value before, passing null removes it again.
            Environment.SetEnvironmentVariable(PackageManager.HomeVariable, previousHome);
        }
    }

    [Fact]
    public async Task StagedFolderPacksIntoAPackageWhoseControlReadsBackEqual()
    {
        using var engine = new EngineFixture();
        var stage = Path.Combine(engine.Folder, "stage");
        engine.WriteFile(Path.Combine("stage", "debian-binary"), "2.0\n");
        engine.WriteFile(Path.Combine("stage", "control", "control"), "Package: acme-app\nVersion: 1.0.0.3\nArchitecture: windows_x64\nDepends: acme-base (>= 1.2.0)");
        engine.WriteFile(Path.Combine("stage", "data", "ProgramData", "app.txt"));
        var wrapper = engine.Resolve<IPackageManagerWrapper<IPackage, IFeed>>();

        await wrapper.PackPackageAsync(null, stage, engine.Folder, CancellationToken.None);
        var package = await wrapper.GetPackageMetadataFromFileAsync(Path.Combine(engine.Folder, "acme-app_1.0.0.3_windows_x64.nipkg"), CancellationToken.None);

        Assert.Equal(("acme-app", "1.0.0.3", "windows_x64"), (package.PackageName, package.Version, package.Architecture));
        var depends = Assert.Single(package.PackageRelationships);
        // The one Depends entry must come back from the packed file with the same name, constraint
        // and version as written in control.
        Assert.Equal((Relation.Depends, "acme-base", Constraint.LaterOrEqual, "1.2.0"), (depends.Relation, depends.PackageName, depends.Constraint, depends.Version));
    }

    [Fact]
    public void VersionsCompareByNumberNotText()
    {
        using var engine = new EngineFixture();
        var wrapper = engine.Resolve<IPackageManagerWrapper<IPackage, IFeed>>();

        // As text, "1.2.10" sorts before "1.2.9", because '1' comes before '9'. Compared part by
        // part, 10 is greater than 9, so 1.2.10 is strictly later and 1.2.9 is not later-or-equal.
        Assert.True(wrapper.CompareVersions("1.2.10", NIPkgCompareOperatorType.NIPKG_STRICTLY_LATER, "1.2.9"));
        Assert.False(wrapper.CompareVersions("1.2.9", NIPkgCompareOperatorType.NIPKG_LATER_OR_EQUAL, "1.2.10"));
    }

    [Fact]
    public async Task CopyingAPackageNoFeedHoldsFailsWithCannotFindPackage()
    {
        using var engine = new EngineFixture();
        var wrapper = engine.Resolve<IPackageManagerWrapper<IPackage, IFeed>>();

        // No feed holds "acme-missing>=1.0". The failure is expected to be a DetailedException
        // whose metadata is CannotFindPackageDependency, which lets callers tell it apart from
        // other errors.
        var ex = await Assert.ThrowsAsync<DetailedException>(() =>
            wrapper.CopyPackageFilesFromLocalCacheAsync(new[] { "acme-missing>=1.0" }, Path.Combine(engine.Folder, "out"), CancellationToken.None));

        Assert.Equal(MessageMetadata.CannotFindPackageDependency, ex.MessageMetadata);
    }
}
