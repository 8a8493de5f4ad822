using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Strategy object for building an ISourceDistribution
    /// </summary>
    public class SourceDistributionBuildStrategy : DistributionBuildStrategy<ISourceDistribution>, ISourceDistributionBuildStrategy
    {
        /// <summary>
        /// Constructor for dependency injection
        /// </summary>
        /// <param name="fileSystemAccessor"></param>
        /// <param name="logger"></param>
        /// <param name="stager"></param>
        /// <param name="directoryManager"></param>
        /// <param name="sourceDistributionAnalyzer"></param>
        /// <param name="distributionItemAnalyzer"></param>
        /// <param name="pluginManager"></param>
        public SourceDistributionBuildStrategy(
            IFileSystemAccessor fileSystemAccessor,
            ILogger logger,
            IDistributionStager stager,
            IDirectoryManager directoryManager,
            IAnalyzer<ISourceDistribution> sourceDistributionAnalyzer,
            IAnalyzer<IDistributionItem> distributionItemAnalyzer,
            IPluginManager pluginManager
        ) : base(
            fileSystemAccessor,
            logger,
            stager,
            directoryManager,
            sourceDistributionAnalyzer,
            distributionItemAnalyzer,
            pluginManager
            )
        {
        }

        /// <summary>
        /// Constructs an ISourceDistribution
        /// </summary>
        /// <param name="distribution"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        protected override Task ConstructAsync(ISourceDistribution distribution, CancellationToken token)
        {
            // Keeps only the "data" subdirectory of the stage. It is moved out, the stage is
            // wiped, and then it is moved back as the new stage root.
            return Task.Run(() =>
            {
                // Moves input pkg/data directory to tmp directory
                var stagingTmpPath = NiLongPath.Combine(NiLongPath.GetTempPath(), NiLongPath.GetRandomFileName());
                // Any stage content outside "data" is lost here.
                var stagingDirPath = DirectoryManager.GetStageDirectoryFullPath(distribution);
                // Checked before anything is moved; after this point a partial move is not rolled
                // back.
                token.ThrowIfCancellationRequested();
                // This throws if "data" was never staged, and in that case the stage directory is
                // left untouched.
                NiLongPathDirectory.Move(FileSystemAccessor.PathCombine(stagingDirPath, "data"), stagingTmpPath);
                FileSystemAccessor.DeleteDirectoryRecursively(stagingDirPath);
                // move tmp directory to stage directory
                NiLongPathDirectory.Move(stagingTmpPath, stagingDirPath);
                // The second move has already renamed this temporary path away, so in normal runs
                // this finds nothing left to delete.
                FileSystemAccessor.DeleteDirectoryRecursively(stagingTmpPath);
            }, token);
        }
    }
}
