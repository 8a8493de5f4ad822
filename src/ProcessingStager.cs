/*
 * Stages every distribution of a group into the group's single stage directory, in three phases
 * awaited in order. The pre-stage clears staging path overrides and then lets plugins act. The
 * main phase creates the stage directory, stages the chosen file items of each distribution and
 * checks the collected failures. The post-stage lets plugins act on the finished stage and reports
 * file items included without processing. GetItemsToStage and StageItem override the base Stager's
 * hooks for choosing and copying items.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <inheritdoc cref="IProcessingStager"/>
    public class ProcessingStager : Stager, IProcessingStager
    {
        private readonly ILogger _logger;
        private readonly IFileSystemAccessor _fileSystemAccessor;
        private readonly ITargetRootDirectoryMapper _targetRootDirectoryMapper;
        private readonly IDirectoryManager _directoryManager;
        private readonly IPluginManager _pluginManager;

        /// <summary>
        /// Constructor for dependency injection
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="fileSystemAccessor"></param>
        /// <param name="targetRootDirectoryMapper"></param>
        /// <param name="directoryManager"></param>
        /// <param name="pluginManager"></param>
        public ProcessingStager(
            ILogger logger,
            IFileSystemAccessor fileSystemAccessor,
            ITargetRootDirectoryMapper targetRootDirectoryMapper,
            IDirectoryManager directoryManager,
            IPluginManager pluginManager
            ) : base(logger, fileSystemAccessor)
        {
            _logger = logger;
            _fileSystemAccessor = fileSystemAccessor;
            _targetRootDirectoryMapper = targetRootDirectoryMapper;
            _directoryManager = directoryManager;
            _pluginManager = pluginManager;
        }

        /// <inheritdoc cref="IProcessingStager.ProcessingStageAsync(IDistributionGroup, CancellationToken)"/>
        public async Task ProcessingStageAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // Awaiting each phase in turn means plugins see cleared overrides in PreStage and a
            // fully staged directory in PostStage.
            await PreProcessingStageTaskAsync(distributionGroup, token);
            await ProcessingStageTaskAsync(distributionGroup, token);
            await PostProcessingStageTaskAsync(distributionGroup, token);
        }

        private Task PreProcessingStageTaskAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return Task.Run(() =>
            {
                foreach (var distribution in distributionGroup.Distributions)
                    foreach (var di in distribution.DistributionItems)
                        di.DestinationRelativePathStagingOverride = null;

                _pluginManager.PreStage(distributionGroup, token);
            }, token);
        }

        private Task ProcessingStageTaskAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return Task.Run(() => ProcessingStage(distributionGroup, token), token);
        }

        private Task PostProcessingStageTaskAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return Task.Run(() => PostProcessingStage(distributionGroup, token), token);
        }

        private void ProcessingStage(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // Kept outside the try so the logged message can name the directory.
            var stageDirectory = string.Empty;
            // Ensure staging directory exists
            try
            {
                stageDirectory = _directoryManager.GetStageDirectoryFullPath(distributionGroup);
                _fileSystemAccessor.CreateDirectory(stageDirectory);
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                // Logged through LogMessage with the directory as argument, then wrapped in
                // HandledException, which stops staging before any item is copied.
                _logger.LogMessage(MessageMetadata.CannotCreatePackageStagingDirectory, Operation.Stage, Duration.Stateful, null, new object[] {stageDirectory});
                throw new HandledException($"Break build: {MessageMetadata.CannotCreatePackageStagingDirectory.Message}", ex);
            }

            // Shared by all distributions of the group and checked once, after the loop, by
            // CheckItemsFailedToStage.
            var itemsFailedToStage = new List<string>();

            foreach (var distribution in distributionGroup.Distributions)
                StageItems(itemsFailedToStage, distribution, stageDirectory, token);

            CheckItemsFailedToStage(itemsFailedToStage);
        }

        private void PostProcessingStage(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // Plugins receive the same stage directory path that the main phase created.
            _pluginManager.PostStage(distributionGroup, _directoryManager.GetStageDirectoryFullPath(distributionGroup), token);
            LogUnprocessedFiles(distributionGroup);
        }
        
        private void LogUnprocessedFiles(IDistributionGroup distributionGroup)
        {
            // Collects the names of file items not processed during staging, across all
            // distributions. The query is deferred, so it is enumerated by Any and again by
            // CreateList.
            var unprocessedFileNames = distributionGroup.Distributions
                .SelectMany(distribution => distribution.DistributionItems.OfType<IDistributionFileItem>(),
                    (distribution, fileItem) => new { distribution, fileItem })
                .Where(c => !c.fileItem.ProcessDuringStaging)
                .Select(c => c.fileItem.Name);

            if (unprocessedFileNames.Any())
            {
                var ld = LogDetails.CreateList(unprocessedFileNames);
                var count = ld.Roots.Count;

                // The count is taken from the log details' roots. Exactly one root selects the
                // singular text; for example, three roots select the plural text formatted with 3.
                var messageText = (count == 1) ? PublicStrings.FileIncludedWithoutProcessing : PublicStrings.FilesIncludedWithoutProcessing.FormatUserText(count);

                _logger.Info(messageText, Operation.Stage, Duration.Transient, 0, null, ld);
            }
        }

        /// <summary>
        /// Constructs the list of items to stage from the IDistribution's fileItems
        /// </summary>
        /// <param name="distribution">Distribution containing items to stage</param>
        /// <returns>List of items to stage</returns>
        protected override IEnumerable<IItemToStage> GetItemsToStage(IDistribution distribution)
        {
            // Only file items are considered; other kinds of distribution item are never staged by
            // this class.
            return from di in distribution.DistributionItems.OfType<IDistributionFileItem>()
                where EngineWillStage(di)
                select new ItemToStage(di);
        }

        private bool EngineWillStage(IDistributionFileItem item)
        {
            // Example: an item processed during staging whose source item the plugin will stage
            // returns false and is left to the plugin. An item not processed during staging
            // returns true whatever PluginWillStage says.
            return !item.ProcessDuringStaging || !item.SourceItem.PluginWillStage;
        }

        /// <summary>
        /// Stages IItemToStage from IDistribution to the given stage directory
        /// </summary>
        /// <param name="distribution">IDistribution containing the item</param>
        /// <param name="itemToStage">IItemToStage extracted from distribution fileItem</param>
        /// <param name="stageDirectory">Directory path</param>
        protected override void StageItem(IDistribution distribution, IItemToStage itemToStage, String stageDirectory)
        {
            // calculate staging path
            var targetStagePath = _targetRootDirectoryMapper.GetTargetStagePath(stageDirectory, itemToStage.DestinationRelativePath);

            // copy from distribution item's source to stage
            CopyToStage(itemToStage.SourceAbsolutePath, targetStagePath, itemToStage.SourceItemIsDirectory);

            // FileAttributes.ReadOnly may be inadvertantly set during pacakge staging from DistributionFileItem or SourceItem.
            // This prevents the file from being staged correctly or moved during package installation, so ensure attribute is not set on staged file.
            try
            {
                // This runs after the copy, so the ReadOnly attribute is cleared on the staged
                // file, not on the source.
                _fileSystemAccessor.ClearFileAttributes(targetStagePath, FileAttributes.ReadOnly);
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                // Logged with the distribution name and target path, then rethrown as
                // HandledException, so staging stops at this item.
                _logger.LogMessage(MessageMetadata.CannotChangeFileAttribute, Operation.Stage, Duration.Stateful, distribution.Name, new object[] {targetStagePath});
                throw new HandledException($"Break build: {MessageMetadata.CannotChangeFileAttribute.Message}", ex);
            }
        }
    }
}
