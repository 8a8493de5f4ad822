/*
 * Copies a distribution's file items from the processing stage directory into the distribution's
 * staging data directory, then copies any files that plugins added, clearing the read-only
 * attribute on each copy. DistributionStage creates the target directory, stores the processing
 * stage directory in a field that StageItem and StagePluginAddedFile read, and runs the two copy
 * passes. Per-file IO failures are collected so that one bad file does not stop the rest, and the
 * messages are then handed to CheckItemsFailedToStage together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class DistributionStager : Stager, IDistributionStager
    {
        private readonly ILogger _logger;
        private readonly IFileSystemAccessor _fileSystemAccessor;
        private readonly IStagePaths _stagePaths;
        private string _processingStageDirectory;

        public DistributionStager(ILogger logger, IFileSystemAccessor fileSystemAccessor, IStagePaths stagePaths) : base(logger, fileSystemAccessor)
        {
            _logger = logger;
            _fileSystemAccessor = fileSystemAccessor;
            _stagePaths = stagePaths;
        }

        public async Task StageAsync(IDistribution distribution, CancellationToken token)
        {
            // Distributions flagged to skip staging return at once, with nothing created or
            // copied.
            if (!distribution.SkipStaging)
            {
                await StageTaskAsync(distribution, token);
            }
        }

        protected override IEnumerable<IItemToStage> GetItemsToStage(IDistribution distribution)
        {
            // Only file items are staged, and items the destination-path comparer treats as equal
            // collapse to one, with Distinct keeping the first in DistributionItems order.
            return distribution.DistributionItems
                .OfType<IDistributionFileItem>()
                .Select(di => new ItemToStage(di))
                .Distinct(new ItemToStageDestinationPathsEqualComparer());
        }

        protected override void StageItem(IDistribution distribution, IItemToStage itemToStage, string stageDirectory)
        {
            var stageDestinationPath = _stagePaths.GetTargetStagePath(stageDirectory, itemToStage.DestinationRelativePath);
            // The source is not the item's own absolute path but the same relative path under the
            // processing stage directory, so this relies on DistributionStage having set
            // _processingStageDirectory first.
            var sourcePath = _stagePaths.GetTargetStagePath(_processingStageDirectory, itemToStage.DestinationRelativePath);
            Stage(sourcePath, stageDestinationPath, itemToStage.SourceItemIsDirectory, distribution);
        }

        private async Task StageTaskAsync(IDistribution distribution, CancellationToken token)
        {
            await Task.Run(() => DistributionStage(distribution, token), token);
        }

        private void DistributionStage(IDistribution distribution, CancellationToken token)
        {
            string stagingDataDirectory = string.Empty;
            try
            {
                stagingDataDirectory = _stagePaths.GetStageDataDirectoryFullPath(distribution);
                _fileSystemAccessor.CreateDirectory(stagingDataDirectory);
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                _logger.LogMessage(
                    MessageMetadata.CannotCreatePackageStagingDirectory,
                    Operation.Stage,
                    Duration.Stateful,
                    source: distribution.Name,
                    logMessageParameters: new object[] { stagingDataDirectory });

                throw new HandledException($"Break build: {MessageMetadata.CannotCreatePackageStagingDirectory.Message}", ex);
            }
            
            // Must be set before both copy passes below, which build their source or destination
            // paths from it.
            _processingStageDirectory = _stagePaths.GetStageDirectoryFullPath(distribution);
            var itemsFailedToStage = new List<string>();

            StageItems(itemsFailedToStage, distribution, stagingDataDirectory, token);
            StagePluginAddedFiles(itemsFailedToStage, distribution, stagingDataDirectory, token);

            CheckItemsFailedToStage(itemsFailedToStage, distribution.Name);
        }
        
        private void Stage(string sourcePath, string destinationPath, bool isNonDiscoverableDirectory, IDistribution distribution)
        {
            CopyToStage(sourcePath, destinationPath, isNonDiscoverableDirectory);
            try
            {
                // A copy can carry a read-only attribute from its source; clearing it leaves the
                // staged file writable, and an IO failure here is logged and rethrown as a
                // HandledException.
                _fileSystemAccessor.ClearFileAttributes(destinationPath, System.IO.FileAttributes.ReadOnly);
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
               _logger.LogMessage(
                    MessageMetadata.CannotChangeFileAttribute,
                    Operation.Stage,
                    Duration.Stateful,
                      source: distribution.Name,
                    logMessageParameters: new object[] { destinationPath });

                throw new HandledException($"Break build: {MessageMetadata.CannotChangeFileAttribute.Message}", ex);
            }
        }

        private void StagePluginAddedFile(string fileFullPath, string stageDirectory, IDistribution distribution)
        {
            // Maps the file into the stage directory by replacing the first case-insensitive
            // occurrence of the processing stage directory, so PROC\bin\a.dll with stage directory
            // DATA becomes DATA\bin\a.dll.
            var stageDestinationPath = fileFullPath.ReplaceFirstOccurrenceIgnoreCase(_processingStageDirectory, stageDirectory);
            Stage(fileFullPath, stageDestinationPath, false, distribution);
        }

        /// <summary>
        /// After the loop, the plugin-added file list is cleared when the distribution is the
        /// concrete Distribution type; a cancellation exception leaves the list as it is.
        /// </summary>
        private void StagePluginAddedFiles(IList<string> itemsFailedToStage, IDistribution distribution, string stageDirectory, CancellationToken token)
        {
            foreach (var fileFullPath in distribution.PluginAddedFiles)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    StagePluginAddedFile(fileFullPath, stageDirectory, distribution);
                }
                catch (Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // An IO failure on one file is recorded and logged, and the loop moves on to
                    // the next file.
                    itemsFailedToStage.Add(ex.Message);
                    _logger.LogExceptionInternally(ex.Message, ex, distribution);
                }
            }

            (distribution as Distribution)?.ClearPluginAddedFiles();
        }
    }
}
