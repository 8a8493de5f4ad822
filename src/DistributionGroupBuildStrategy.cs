/*
 * Builds a distribution group by staging it only, with no construction step. It analyzes the group
 * through the processing analyzer when pre-build analysis is enabled, and cleans it by deleting
 * its stage directory.
 */
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class DistributionGroupBuildStrategy : BuildStrategy<IDistributionGroup>, IDistributionGroupBuildStrategy
    {
        public DistributionGroupBuildStrategy(
            IFileSystemAccessor fileSystemAccessor,
            ILogger logger,
            IProcessingStager stager,
            IProcessingAnalyzer analyzer,
            IDirectoryManager directoryManager) : base(fileSystemAccessor)
        {
            Logger = logger;
            _stager = stager;
            _analyzer = analyzer;
            DirectoryManager = directoryManager;
        }

        protected ILogger Logger { get; }
        protected IDirectoryManager DirectoryManager { get; }
        private readonly IProcessingAnalyzer _analyzer;
        private readonly IProcessingStager _stager;

        public override async Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            await StageAsync(distributionGroup, token);
        }

        public override async Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // Cancellation is checked before the enabled flag, so a canceled token throws even
            // when analysis is turned off.
            token.ThrowIfCancellationRequested();

            if (!distributionGroup.PreBuildAnalysisEnabled)
            {
                return;
            }

            await _analyzer.ProcessingAnalyzeAsync(distributionGroup, token);
        }

        public override async Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // Declared outside the lambda so the catch block can report the path; if resolving the
            // path itself throws an IO exception, the message is logged with an empty path.
            string procStageDirFullPath = string.Empty;

            await Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                try
                {
                    procStageDirFullPath = DirectoryManager.GetStageDirectoryFullPath(distributionGroup);
                    FileSystemAccessor.DeleteDirectoryRecursively(procStageDirFullPath);
                }
                catch (System.Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // Here the logged parameter is the directory path rather than the exception
                    // message, and the rethrown HandledException is prefixed with "Break build:".
                    Logger.LogUserMessageForException(MessageMetadata.UnableToDeleteDirectory,
                    Operation.Clean, Duration.Stateful, ex, logMessageParameters: new object[] { procStageDirFullPath });
                    throw new HandledException($"Break build: {MessageMetadata.UnableToDeleteDirectory.Message}", ex);
                }
            }, token);
        }

        protected virtual async Task StageAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            await _stager.ProcessingStageAsync(distributionGroup, token);
        }
    }
}
