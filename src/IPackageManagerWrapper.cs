using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;
using NationalInstruments.PackageManagement.Deployment;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Engine-facing wrapper over package manager operations. TPackageModel is the type returned
    /// when package metadata is read from a file. TFeedModel is the feed model type.
    /// </summary>
    public interface IPackageManagerWrapper<TPackageModel, TFeedModel>
    {
        /// <summary>
        /// Compares two version strings using the package manager's rules rather than ordinal
        /// string order. Returns whether version1 stands in the given relation to version2.
        /// </summary>
        bool CompareVersions(string version1, NIPkgCompareOperatorType relation, string version2);

        /// <summary>
        /// Create a feed on disk
        /// </summary>
        Task CreateFeedAsync(IFeed feed, string feedDirectory, CancellationToken token);

        /// <summary>
        /// Create a package installer from a given directory of package feeds
        /// </summary>
        Task CreatePackageInstallerAsync(
            string outputDirectory,
            IPackageInstaller packageInstaller,
            IEnumerable<IPackage> solutionPackages,
            IDirectoryManager directoryManager,
            CancellationToken token);

        /// <summary>
        /// Copies the named packages from the local package cache into destinationDirectory.
        /// </summary>
        Task CopyPackageFilesFromLocalCacheAsync(IEnumerable<string> packageNames, string destinationDirectory, CancellationToken token);

        /// <summary>
        /// Get the dependencies of the given packages, including their own dependencies, and copy this information to the destination directory
        /// </summary>
        Task GetDependenciesAsync(
            IEnumerable<string> packageNames,
            string destinationDirectory,
            CancellationToken token,
            IEnumerable<string> inlinePackagePaths = null,
            bool includeEulas = false,
            bool suppressUserMessages = false);

        /// <summary>
        /// Download the given packages from the feed and all their dependencies to the destination directory
        /// </summary>
        Task DownloadPackagesAsync(
            IEnumerable<string> packageNames,
            string destinationDirectory,
            CancellationToken token,
            bool downloadAll = false);

        /// <summary>
        /// Lists the products an installer at installerPath can deploy.
        /// </summary>
        Task<IEnumerable<DeployableProduct>> GetDeployableProductsFromInstallerAsync(string installerPath, CancellationToken token);

        /// <summary>
        /// Reads the suite definition from suiteFile.
        /// </summary>
        Task<MediaSuiteDefinition> GetSuiteDefinitionAsync(string suiteFile, CancellationToken token);

        /// <summary>
        /// Get the packages that are installed on the system
        /// </summary>
        Task<IEnumerable<IPackage>> GetInstalledPackagesAsync(CancellationToken token);

        /// <summary>
        /// Get the packages that are available from our feeds
        /// </summary>
        Task<IEnumerable<IPackage>> GetAvailablePackagesAsync(CancellationToken token);

        /// <summary>
        /// Reset any state that may exist from the last invokation of this service
        /// </summary>
        void ResetState();

        /// <summary>
        /// Reads metadata from a package file on disk without installing it.
        /// </summary>
        Task<TPackageModel> GetPackageMetadataFromFileAsync(string packagePath, CancellationToken token);

        /// <summary>
        /// Packs packageStageDirectory into a package file in destinationDirectory.
        /// </summary>
        Task PackPackageAsync(IPackage package, string packageStageDirectory, string destinationDirectory, CancellationToken token);

        /// <summary>
        /// Returns the package manager version in four parts.
        /// </summary>
        void GetNipmVersion(out int major, out int minor, out int update, out int build);
    }
}
