/*
 * Adapts package manager operations to the wrapper interface. Most calls go through RunAsync,
 * which queues the work on the shared session, runs it in a task and turns package manager,
 * invalid-data and IO failures into DetailedException. CompareVersions and GetNipmVersion queue on
 * the session directly and skip that translation. Package data is mapped to models with AutoMapper
 * after the session call returns. The installed package list is cached until ResetState clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;
using NationalInstruments.PackageManagement.Deployment;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Runs each package manager call through the session, maps the package data it returns to
    /// models, and turns its errors into DetailedException.
    /// </summary>
    public class PackageManagerWrapper<TPackageModel, TFeedModel> : IPackageManagerWrapper<TPackageModel, TFeedModel>
    {
        /// <summary>
        /// Every package manager call in this class is queued through this session, never made on a
        /// PackageManager held here.
        /// </summary>
        private readonly IPackageManagerSession _session;
        private readonly IMapper _mapper;
        /// <summary>
        /// Read once and kept until ResetState, as a solution load asks for it once per missing
        /// relationship.
        /// </summary>
        private IEnumerable<IPackage> _installedPackages;

        public PackageManagerWrapper(IPackageManagerSession session, IMapper mapper)
        {
            _session = session;
            _mapper = mapper;
        }

        /// <summary>
        /// Runs synchronously without a cancellation token, outside RunAsync, so its errors are not
        /// turned into DetailedException.
        /// </summary>
        public bool CompareVersions(string version1, NIPkgCompareOperatorType relation, string version2) =>
            _session.Enqueue(pm => pm.CompareVersions(version1, relation, version2), CancellationToken.None);

        public Task CreateFeedAsync(IFeed feed, string feedDirectory, CancellationToken token) =>
            RunAsync(pm => pm.CreateFeed(feedDirectory), token);

        /// <summary>
        /// Lays out outputDirectory as a feed holding the package products with their dependencies,
        /// taken from the solution's built packages or the known feeds, and the packages of the
        /// on-disk installer products.
        /// </summary>
        public Task CreatePackageInstallerAsync(
            string outputDirectory,
            IPackageInstaller packageInstaller,
            IEnumerable<IPackage> solutionPackages,
            IDirectoryManager directoryManager,
            CancellationToken token)
        {
            // Only packages whose most recent successful build has a file name add a path; a
            // package with no successful build is skipped.
            var builtPackageFiles = new List<string>();
            foreach (var package in solutionPackages)
            {
                package.BuildStatus.GetMostRecentSuccessfulBuild(out var fileName);
                if (!string.IsNullOrEmpty(fileName))
                {
                    // Each built file is looked up under that package's own output directory.
                    builtPackageFiles.Add(NiLongPath.Combine(directoryManager.GetOutputDirectoryFullPath(package), fileName));
                }
            }

            // Each package product becomes a request of the form name=version, e.g. package foo at
            // 1.2.0 gives "foo=1.2.0".
            var requests = packageInstaller.Products.OfType<IPackageInstallerPackageProduct>()
                .Select(p => $"{p.Package.PackageName}={p.Package.Version}")
                .ToList();
            // Each on-disk installer product contributes a folder whose .nipkg files are searched
            // recursively and copied into the output.
            var onDiskInstallerPaths = packageInstaller.Products.OfType<IOnDiskInstallerProduct>().Select(p => p.Path).ToList();

            return RunAsync(pm =>
            {
                // Built files that no longer exist when the work runs are filtered out here rather
                // than failing the copy.
                pm.CopyPackages(requests, outputDirectory, true, builtPackageFiles.Where(NiLongPathFile.Exists));
                foreach (var file in onDiskInstallerPaths.SelectMany(path => NiLongPathDirectory.GetFiles(path, "*.nipkg", SearchOption.AllDirectories)))
                {
                    // Only the file name is kept and copies overwrite, so same-named .nipkg files
                    // from different folders leave one file, the last copied.
                    NiLongPathFile.Copy(file, NiLongPath.Combine(outputDirectory, NiLongPath.GetFileName(file)), true);
                }
                // The feed is created last so it covers both the copied products and the installer
                // packages.
                pm.CreateFeed(outputDirectory);
            }, token);
        }

        public Task CopyPackageFilesFromLocalCacheAsync(IEnumerable<string> packageNames, string destinationDirectory, CancellationToken token) =>
            RunAsync(pm => pm.CopyPackages(packageNames, destinationDirectory, false), token);

        /// <summary>
        /// Uses the same copy as CopyPackageFilesFromLocalCacheAsync, but with the flag set to true
        /// and the inline package files passed along.
        /// </summary>
        public Task GetDependenciesAsync(
            IEnumerable<string> packageNames,
            string destinationDirectory,
            CancellationToken token,
            IEnumerable<string> inlinePackagePaths = null,
            bool includeEulas = false,
            bool suppressUserMessages = false) =>
            RunAsync(pm => pm.CopyPackages(packageNames, destinationDirectory, true, inlinePackagePaths), token);

        /// <summary>
        /// With downloadAll set, packageNames is ignored and every available package is requested
        /// as name=version, read inside the same session call.
        /// </summary>
        public Task DownloadPackagesAsync(
            IEnumerable<string> packageNames,
            string destinationDirectory,
            CancellationToken token,
            bool downloadAll = false) =>
            RunAsync(pm => pm.CopyPackages(
                downloadAll ? pm.GetAvailablePackages().Select(p => $"{p.PackageName}={p.Version}") : packageNames,
                destinationDirectory,
                true), token);

        public Task<IEnumerable<DeployableProduct>> GetDeployableProductsFromInstallerAsync(string installerPath, CancellationToken token) =>
            throw new NotSupportedException("Reading the products of an installer is not supported.");

        public Task<MediaSuiteDefinition> GetSuiteDefinitionAsync(string suiteFile, CancellationToken token) =>
            throw new NotSupportedException("Reading a suite definition is not supported.");

        /// <summary>
        /// The first call reads and maps the installed packages; later calls return the cached list
        /// until ResetState sets it back to null.
        /// </summary>
        public async Task<IEnumerable<IPackage>> GetInstalledPackagesAsync(CancellationToken token) =>
            _installedPackages ??= MapPackages(await RunAsync(pm => pm.GetInstalledPackages(), token));

        /// <summary>
        /// Not cached: each call reads the available packages again.
        /// </summary>
        public async Task<IEnumerable<IPackage>> GetAvailablePackagesAsync(CancellationToken token) =>
            MapPackages(await RunAsync(pm => pm.GetAvailablePackages(), token));

        /// <summary>
        /// Makes the next GetInstalledPackagesAsync read from the package manager again.
        /// </summary>
        public void ResetState() => _installedPackages = null;

        public async Task<TPackageModel> GetPackageMetadataFromFileAsync(string packagePath, CancellationToken token) =>
            _mapper.Map<TPackageModel>(await RunAsync(pm => pm.GetPackageMetadata(packagePath), token));

        public Task PackPackageAsync(IPackage package, string packageStageDirectory, string destinationDirectory, CancellationToken token) =>
            RunAsync(pm => pm.Pack(packageStageDirectory, destinationDirectory), token);

        public void GetNipmVersion(out int major, out int minor, out int update, out int build)
        {
            var version = _session.Enqueue(pm => pm.Version, CancellationToken.None);
            (major, minor, update, build) = (version.Major, version.Minor, version.Build, version.Revision);
        }

        /// <summary>
        /// Mapped after the session is released, so no model code runs while it is held.
        /// </summary>
        private IEnumerable<IPackage> MapPackages(IEnumerable<PackageMetadata> packages) =>
            packages.Select(p => _mapper.Map<IPackage>(p)).ToList();

        /// <summary>
        /// Wraps a void operation in the generic RunAsync by returning a placeholder true, so both
        /// share one error path.
        /// </summary>
        private Task RunAsync(Action<PackageManager> operation, CancellationToken token) =>
            RunAsync(pm =>
            {
                operation(pm);
                return true;
            }, token);

        /// <summary>
        /// A package that cannot be found gives CannotFindPackageDependency; other package manager
        /// and file errors give UnexpectedException. Both carry the package manager's text.
        /// </summary>
        private async Task<T> RunAsync<T>(Func<PackageManager, T> operation, CancellationToken token)
        {
            try
            {
                // The token goes both to the session queue and to Task.Run, so a cancellation
                // before the work starts can skip it.
                return await _session.EnqueueAsync(pm => Task.Run(() => operation(pm), token), token).ConfigureAwait(false);
            }
            catch (Exception e) when (e is NIPkgException || e is InvalidDataException || ExceptionFilter.IO(e))
            {
                // For example an NIPkgException whose Error is PackageNotFound gives
                // CannotFindPackageDependency; an InvalidDataException casts to null and gives
                // UnexpectedException.
                var messageMetadata = (e as NIPkgException)?.Error == NIPkgError.PackageNotFound
                    ? MessageMetadata.CannotFindPackageDependency
                    : MessageMetadata.UnexpectedException;
                throw new DetailedException(messageMetadata, LogDetails.CreateString(e.Message), innerException: e);
            }
        }
    }
}
