/*
 * Builds a package installer as a feed build. Staging only makes sure the installer's stage
 * directory exists. Construction asks the package manager wrapper to create the installer in that
 * directory from every package in the current solution. I/O failures during staging and
 * DetailedException during construction are logged and rethrown as HandledException to stop the
 * build.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Linq;
using System.IO;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Strategy object for building an IPackageInstaller
    /// </summary>
    internal class PackageInstallerBuildStrategy : FeedBuildStrategy<IPackageInstaller>, IPackageInstallerBuildStrategy
    {
        /// <summary>
        /// Gives access to the current solution, whose distributions supply the packages for the
        /// installer.
        /// </summary>
        private readonly ISolutionProvider _solutionProvider;
        private readonly IPackageManagerWrapper<IPackage, IFeed> _packageManagerWrapper;

        /// <summary>
        /// Constructor for dependency injection
        /// </summary>
        /// <param name="solutionProvider"></param>
        /// <param name="packageManagerWrapper"></param>
        /// <param name="fileSystemAccessor"></param>
        /// <param name="logger"></param>
        /// <param name="directoryManager"></param>
        /// <param name="feedAnalyzer"></param>
        /// <param name="productAnalyzer"></param>
        public PackageInstallerBuildStrategy(
            ISolutionProvider solutionProvider,
            IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper,
            IFileSystemAccessor fileSystemAccessor,
            ILogger logger,
            IDirectoryManager directoryManager,
            IAnalyzer<IPackageInstaller> feedAnalyzer,
            IAnalyzer<IProduct> productAnalyzer
            ) : base(fileSystemAccessor, logger, directoryManager, feedAnalyzer, productAnalyzer)
        {
            _solutionProvider = solutionProvider;       
            _packageManagerWrapper = packageManagerWrapper;
        }

        /// <summary>
        /// Constructs an IPackageInstaller
        /// </summary>
        /// <param name="packageInstaller"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        protected override async Task ConstructAsync(IPackageInstaller packageInstaller, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var stageDirPath = DirectoryManager.GetStageDirectoryFullPath(packageInstaller);

            // Every IPackage distribution in the solution is passed, not only packages tied to
            // this installer. OfType is deferred, so the distribution list is read when the
            // sequence is enumerated, not here.
            var packages = _solutionProvider.Solution.Distributions.OfType<IPackage>();
            try 
            {
                await _packageManagerWrapper
                    .CreatePackageInstallerAsync(stageDirPath, packageInstaller, packages, DirectoryManager, token);
            }
            catch (DetailedException exDetailed)
            {
                // Logged without a distribution name and converted to HandledException; other
                // exception types propagate unchanged.
                Logger.LogDetailedException(exDetailed, Operation.Stage, Duration.Stateful);
                throw new HandledException($"Break build: {exDetailed.MessageMetadata.Message}", exDetailed);
            }
        }

        /// <summary>
        /// Stages an IPackageInstaller
        /// </summary>
        /// <param name="packageInstaller"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        protected override async Task StageAsync(IPackageInstaller packageInstaller, CancellationToken token)
        {
            // Checked before scheduling; the token passed to Task.Run also keeps the delegate from
            // starting if cancellation comes in between.
            token.ThrowIfCancellationRequested();
            await Task.Run(() =>
            {
                try
                {
                    var stageDirPath = DirectoryManager.GetStageDirectoryFullPath(packageInstaller);
                    // Only the directory is created and nothing is copied into it, because the
                    // installer's content comes from ConstructAsync.
                    FileSystemAccessor.CreateDirectory(stageDirPath);
                }
                catch (Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // Logs the exception with its message as the argument.
                    Logger.LogUserMessageForException(MessageMetadata.CannotCreateFeedStageDirectory, Operation.Stage, Duration.Stateful, ex, null, new object[]{ex.Message});
                    // The HandledException keeps the I/O exception as its inner exception and
                    // prefixes the metadata message with "Break build:".
                    throw new HandledException($"Break build: {MessageMetadata.CannotCreateFeedStageDirectory.Message}", ex);
                }
            }, token);
        }
    }
}
