/*
 * Subclasses supply which items to stage and how to copy each one. A caller passes one failure
 * list to StageItems and then calls CheckItemsFailedToStage, which raises a single error for
 * everything collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Base of the stagers: copies the items a subclass selects into a stage directory, collecting
    /// copy failures so that every item is attempted before they are reported together.
    /// </summary>
    public abstract class Stager
    {
        private readonly ILogger _logger;
        private readonly IFileSystemAccessor _fileSystemAccessor;

        protected Stager(ILogger logger, IFileSystemAccessor fileSystemAccessor)
        {
            _logger = logger;
            _fileSystemAccessor = fileSystemAccessor;
        }

        protected abstract IEnumerable<IItemToStage> GetItemsToStage(IDistribution distribution);

        protected abstract void StageItem(IDistribution distribution, IItemToStage itemToStage, string stageDirectory);

        protected void StageItems(IList<string> itemsFailedToStage, IDistribution distribution, string stageDirectory, CancellationToken token)
        {
            foreach (var itemToStage in GetItemsToStage(distribution))
            {
                // Checked before each item, so a cancellation stops between items instead of being
                // recorded as a copy failure.
                token.ThrowIfCancellationRequested();
                try
                {
                    StageItem(distribution, itemToStage, stageDirectory);
                }
                catch (Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // Only failures matched by the IO filter are collected and logged against the
                    // distribution; any other exception stops the loop.
                    itemsFailedToStage.Add(ex.Message);
                    _logger.LogExceptionInternally(ex.Message, ex, distribution);
                }
            }
        }

        protected void CheckItemsFailedToStage(IEnumerable<string> itemsFailedToStage, string target = null)
        {
            var failedStagedList = itemsFailedToStage.ToList();
            // An empty list returns quietly; for example three failures log a count of 3 with the
            // listed messages, then throw HandledException to break the build.
            if (failedStagedList.Any())
            {
                var message = LogDetails.CreateList(null, failedStagedList);
                _logger.LogMessage(MessageMetadata.FilesFailedToCopy, Operation.Stage, Duration.Stateful, target, new object[] { failedStagedList.Count }, message);
                throw new HandledException($"Break build: {MessageMetadata.FilesFailedToCopy.Message}");
            }
        }

        /// <summary>
        /// A file item whose source is a directory (a non-discoverable directory) is copied whole.
        /// </summary>
        protected void CopyToStage(string sourcePath, string destinationPath, bool isNonDiscoverableDirectory)
        {
            if (isNonDiscoverableDirectory)
            {
                _fileSystemAccessor.CopyDirectory(sourcePath, destinationPath);
                return;
            }
            // The parent folder of the destination file is created first so the file copy has
            // somewhere to go.
            _fileSystemAccessor.CreateDirectoryForFilePath(destinationPath);
            _fileSystemAccessor.CopyFile(sourcePath, destinationPath);
        }
    }
}
