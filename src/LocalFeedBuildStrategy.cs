/*
 * Builds a local package feed in two phases: StageAsync gathers every package that the feed's
 * package products need into a stage directory, and ConstructAsync asks the package manager
 * wrapper to create the feed from that same directory path. Packages that are distributions in the
 * current solution are copied from their most recent successful build output. Packages outside the
 * solution are collected as name/version request strings and fetched through the package manager
 * wrapper. Each product's IncludeNonRequiredRelations flag decides whether Recommends and Suggests
 * relations are followed as well as Depends. Failures are logged and rethrown as HandledException
 * to stop the build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    internal class LocalFeedBuildStrategy : FeedBuildStrategy<ILocalFeed>, ILocalFeedBuildStrategy
    {
        private readonly ISolutionProvider _solutionProvider;
        private readonly IPackageManagerWrapper<IPackage, IFeed> _packageManagerWrapper;
        /// <summary>
        /// One comparer shared by all instances; SolutionContainsPackage uses it to match a package
        /// against the solution's distributions.
        /// </summary>
        private static readonly PackageComparer _packageComparer = new PackageComparer();

        public LocalFeedBuildStrategy(
            ISolutionProvider solutionProvider,
            IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper,
            IFileSystemAccessor fileSystemAccessor,
            ILogger logger,
            IDirectoryManager directoryManager,
            IAnalyzer<ILocalFeed> feedAnalyzer,
            IAnalyzer<IProduct> productAnalyzer)
            : base(fileSystemAccessor, logger, directoryManager, feedAnalyzer, productAnalyzer) =>
            (_solutionProvider, _packageManagerWrapper) = (solutionProvider, packageManagerWrapper);

        protected override async Task StageAsync(ILocalFeed feed, CancellationToken token)
        {
            // Set before the try so the catch can log a path; if GetStageDirectoryFullPath itself
            // throws, the logged path is this initial value.
            var feedStageDirectoryFullPath = string.Empty;
            try
            {
                feedStageDirectoryFullPath = DirectoryManager.GetStageDirectoryFullPath(feed);
                FileSystemAccessor.CreateDirectory(feedStageDirectoryFullPath);
            }
            catch (Exception e) when (ExceptionFilter.IO(e))
            {
                Logger.LogUserMessageForException(
                    MessageMetadata.CannotCreateFeedStageDirectory,
                    Operation.Stage,
                    Duration.Stateful,
                    e,
                    null,
                    new object[] { feedStageDirectoryFullPath });
                // The wrapping HandledException marks the error as already logged for the user.
                throw new HandledException($"Break build: {MessageMetadata.CannotCreateFeedStageDirectory.Message}", e);
            }

            // Both sets merge results across all products so a package shared by two products is
            // staged once; download strings are compared as text, so "X=1.0" and "X>=1.0" are both
            // kept.
            var packagesToDownload = new HashSet<string>();
            var packagesToCopy = new HashSet<IPackage>();

            IEnumerable<IPackage> installedPackages = null;
            try
            {
                // Fetched once and reused by every product to resolve non-required relationships
                // whose package is not yet known.
                installedPackages = await _packageManagerWrapper.GetInstalledPackagesAsync(token).ConfigureAwait(false);
            }
            catch (DetailedException e)
            {
                Logger.LogDetailedException(e, Operation.Build, Duration.Stateful);
                throw new HandledException($"Break build: {e.MessageMetadata.Message}", e);
            }

            foreach (var packageProduct in feed.Products.OfType<IPackageProduct>())
            {
                packagesToCopy.AddRange(GetPackagesToCopy(packageProduct.Package, packageProduct.IncludeNonRequiredRelations));
                packagesToDownload.AddRange(GetPackagesToDownload(
                    packageProduct.Package,
                    installedPackages,
                    packageProduct.IncludeNonRequiredRelations));
            }

            // Checked here because CopyPackages is synchronous and takes no token.
            token.ThrowIfCancellationRequested();
            // Copy failures are collected rather than thrown one by one, then reported together in
            // a single error.
            var itemsFailedToStage = CopyPackages(feedStageDirectoryFullPath, packagesToCopy);
            CheckItemsFailedToStage(feed.Name, itemsFailedToStage);

            // Downloads land in the same stage directory as the copied packages, so the feed is
            // built from both.
            await DownloadPackagesAsync(feedStageDirectoryFullPath, packagesToDownload, token).ConfigureAwait(false);
        }

        protected override async Task ConstructAsync(ILocalFeed localFeed, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var feedStageCreationLocation = DirectoryManager.GetStageDirectoryFullPath(localFeed);
            try
            {
                await _packageManagerWrapper.CreateFeedAsync(localFeed, feedStageCreationLocation, token).ConfigureAwait(false);
            }
            catch (DetailedException e)
            {
                Logger.LogDetailedException(e, Operation.Deploy, Duration.Stateful);
                throw new HandledException($"Break build: {e.MessageMetadata.Message}");
            }
        }

        /// <summary>
        /// Gets the full recursive tree of all packages that should be copied into the local feed.
        /// At present we do not copy any packages that already exist on the local machine.
        /// </summary>
        private IEnumerable<IPackage> GetPackagesToCopy(
            IPackage package,
            bool includeNonRequiredRelations,
            ISet<IPackage> visitedPackages = null)
        {
            // The set is created only on the top-level call and passed down the recursion, so each
            // package is visited once and dependency cycles end; each product in StageAsync starts
            // with a fresh set.
            if (visitedPackages == null)
            {
                visitedPackages = new HashSet<IPackage>();
            }

            var packagesToCopy = new List<IPackage>();
            // A package outside the solution is skipped together with its whole subtree; those
            // packages are covered by GetPackagesToDownload instead.
            if (visitedPackages.Add(package) && SolutionContainsPackage(package))
            {
                var includedRelations = GetIncludedRelations(includeNonRequiredRelations);
                packagesToCopy.Add(package);
                /* Find packages on which the current package depends. Exclude from copying the packages that
                    * are not a part of the solution configuration. */
                IEnumerable<IPackageRelationship> dependencies = package.PackageRelationships.Where(pr => includedRelations.Contains(pr.Relation) &&
                                                                                                            SolutionContainsPackage(pr.Package));
                foreach (var dependency in dependencies)
                {
                    // Only Depends edges pass the non-required flag on; a Recommends or Suggests
                    // target is walked with Depends only. Example: with the flag true, A
                    // recommends B and B recommends C, so B is copied but C is not.
                    var includeDependentPackageRelations = dependency.Relation.Equals(Relation.Depends) && includeNonRequiredRelations;
                    packagesToCopy.AddRange(GetPackagesToCopy(dependency.Package, includeDependentPackageRelations, visitedPackages));
                }
            }

            return packagesToCopy;
        }

        /// <summary>
        /// Gets the full recursive tree of all packages that will need to be downloaded for a LocalFeed.
        /// </summary>
        private IEnumerable<string> GetPackagesToDownload(IPackage package, IEnumerable<IPackage> installedPackages, bool includeNonRequiredRelations)
        {
            // First, gather the immediate dependencies.
            IEnumerable<string> directPackagesToDownload;
            // A package outside the solution is requested itself with a minimum version; a
            // solution package contributes the outside packages in its tree.
            if (!SolutionContainsPackage(package))
            {
                directPackagesToDownload = new[] { ConvertToPackageDownloadString(package) };
            }
            else
            {
                directPackagesToDownload =
                    GetPackagesToDownloadFromSolutionPackage(package, includeNonRequiredRelations);
            }

            // Without the flag, Depends-only results are enough and the installed-package lookup
            // is skipped.
            if (!includeNonRequiredRelations)
            {
                return directPackagesToDownload;
            }

            return directPackagesToDownload.Concat(GetNonRequiredPackagesToDownload(package, installedPackages));
        }

        private IEnumerable<string> GetPackagesToDownloadFromSolutionPackage(IPackage package,
            bool includeNonRequiredRelations)
        {
            var includedPackageRelations = GetIncludedRelations(includeNonRequiredRelations);
            // The tree is expanded only through solution packages; relationships that leave the
            // solution are kept and pinned to an exact version. Example: solution package S
            // depends on X 2.0, giving "X=2.0".
            return GetIncludedPackageRelationships(package, includedPackageRelations)
                .GetUniqueTreeNodes(pr =>
                    SolutionContainsPackage(pr.Package)
                        ? GetIncludedPackageRelationships(pr.Package, includedPackageRelations)
                        : Enumerable.Empty<IPackageRelationship>())
                .Where(pr => !SolutionContainsPackage(pr.Package))
                .Select(pr => pr.Package)
                .Select(p => ConvertToPackageDownloadString(p, true));
        }

        private IEnumerable<string> GetNonRequiredPackagesToDownload(IPackage package,
            IEnumerable<IPackage> installedPackages)
        {
            var includedPackageRelations = GetIncludedRelations(true);

            // Get packages that need to be downloaded
            var packagesToDownload = package.PackageRelationships
                .Where(pr =>
                    includedPackageRelations.Contains(pr.Relation)
                )
                .GetUniqueTreeNodes(pr =>
                    GetIncludedPackageRelationships(pr.Package, includedPackageRelations)
                ).Where(pr => !SolutionContainsPackage(pr.Package))
                .Select(pr => GetSatisfyingPackageFromInstalledForRelationship(installedPackages, pr))
                .OfType<IPackage>()
                .Distinct()
                .ToArray();
            // Collects every Depends target of the candidates and of the root package.
            var installedPackagesDependencies = packagesToDownload.Concat(new[] { package }).SelectMany(GetPackageDependencies).Distinct();

            // Candidates named as a Depends target are removed and the rest requested with ">=".
            // Example: root recommends R and R depends on D, both outside the solution and
            // installed; D is dropped and "R>=version" remains.
            return packagesToDownload.Except(installedPackagesDependencies).Select(p => ConvertToPackageDownloadString(p));
        }

        private IPackage GetSatisfyingPackageFromInstalledForRelationship(
            IEnumerable<IPackage> installedPackages, IPackageRelationship pr)
        {
            // Only unresolved relationships are looked up; the match is stored back on the
            // relationship, so later walks over the same model see it.
            if (pr.Package == null)
            {
                try
                {
                    // First throws InvalidOperationException when no installed package satisfies
                    // the relationship; that case is logged as a warning and the method returns
                    // null.
                    pr.Package = installedPackages.First(pr.PackageSatisfiesRelationship);
                }
                catch (InvalidOperationException e)
                {
                    var message = PublicStrings.CannotFindNonRequiredPackage.FormatUserText(pr.PackageName);
                    Logger.Warn(message, Operation.Stage, Duration.Stateful, e, 0 );
                }
            }

            return pr.Package;
        }

        private static IEnumerable<IPackageRelationship> GetIncludedPackageRelationships(IPackage package, IEnumerable<Relation> includedRelations) => 
            package?.PackageRelationships.Where(lpr => includedRelations.Contains(lpr.Relation));

        private static IEnumerable<IPackage> GetPackageDependencies(IPackage p) => 
            p.PackageRelationships.Where(pr => pr.Relation.Equals(Relation.Depends)).Select(pr => pr.Package);

        /// <summary>
        /// Depends is always included; Recommends and Suggests are added only when non-required
        /// relations are requested.
        /// </summary>
        private static IEnumerable<Relation> GetIncludedRelations(bool includeNonRequiredRelations) => 
            includeNonRequiredRelations ? new[] { Relation.Depends, Relation.Recommends, Relation.Suggests } : new[] { Relation.Depends };

        private string ConvertToPackageDownloadString(IPackage package, bool exactVersion = false)
        {
            // Example: name "Pkg", version 1.2 gives "Pkg=1.2" when exact, otherwise "Pkg>=1.2".
            return exactVersion ? $"{package.PackageName}={package.Version}" : $"{package.PackageName}>={package.Version}";
        }

        private IEnumerable<string> CopyPackages(string feedStageDirectoryFullPath, IEnumerable<IPackage> packagesToCopy)
        {
            var itemsFailedToStage = new List<string>();

            foreach (var package in packagesToCopy)
            {
                try
                {
                    var inputDir = DirectoryManager.GetOutputDirectoryFullPath(package);
                    package.BuildStatus.GetMostRecentSuccessfulBuild(out var packageFileName);
                    FileSystemAccessor.CopyFile(NiLongPath.Combine(inputDir, packageFileName), NiLongPath.Combine(feedStageDirectoryFullPath, packageFileName));
                }
                catch (Exception e) when (ExceptionFilter.IO(e))
                {
                    // Only exceptions passing the IO filter are collected; any other exception
                    // stops the loop and propagates.
                    itemsFailedToStage.Add(e.Message);
                    Logger.LogExceptionInternally("Staging exception", e);
                }
            }
            return itemsFailedToStage;
        }

        /// <summary>
        /// Downloads packages from online/local cache using Package manager api
        /// </summary>
        private async Task DownloadPackagesAsync(string feedStageDirectoryFullPath, IEnumerable<string> packagesToDownload, CancellationToken token = default)
        {
            // Nothing to fetch, so the package manager is not called at all.
            if (!packagesToDownload.Any())
            {
                return;
            }

            token.ThrowIfCancellationRequested();

            try
            {
                // Files are first copied from the local cache, then the same list is resolved
                // again into the same directory with user messages suppressed.
                await _packageManagerWrapper.CopyPackageFilesFromLocalCacheAsync(packagesToDownload, feedStageDirectoryFullPath, token).ConfigureAwait(false);
                await _packageManagerWrapper.GetDependenciesAsync(packagesToDownload, feedStageDirectoryFullPath, token, suppressUserMessages: true).ConfigureAwait(false);
            }
            catch (DetailedException e)
            {
                Logger.LogDetailedException(e, Operation.Stage, Duration.Stateful);
                throw new HandledException($"Break build: {e.MessageMetadata.Message}");
            }
        }

        /// <summary>
        /// Linear scan over the solution's distributions on each call, and it is called for most
        /// nodes of every tree walked.
        /// </summary>
        private bool SolutionContainsPackage(IPackage package) => _solutionProvider.Solution.Distributions
            .OfType<IPackage>().Contains(package, _packageComparer);

        private void CheckItemsFailedToStage(string feedName, IEnumerable<string> itemsFailedToStage)
        {
            var failedStagedList = itemsFailedToStage.ToList();
            // Materialized once so the check and the count come from the same list; the build
            // stops only when at least one copy failed.
            if (failedStagedList.Any())
            {
                var logDetails = LogDetails.CreateList(null, failedStagedList);
                Logger.LogMessage(MessageMetadata.FilesFailedToCopy, Operation.Stage, Duration.Stateful, logMessageParameters: new object[] { failedStagedList.Count }, logDetails: logDetails, source: feedName);
                throw new HandledException($"Break build: {MessageMetadata.FilesFailedToCopy.Message}");
            }
        }
    }
}
