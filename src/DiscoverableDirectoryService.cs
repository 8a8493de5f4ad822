using System;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Scans a directory and its subdirectories, adding every entry as a dependent item of the
    /// item of the directory that holds it.
    /// </summary>
    public class DiscoverableDirectoryService : IDiscoverableDirectoryService
    {
        /// <summary>
        /// Parameter names must match the constructor's, because the container binds them by name.
        /// </summary>
        public delegate IDiscoverableDirectoryService Factory(ISourceItem directoryItem, ISourceItemCreator sourceItemCreator);

        private readonly ISourceItem _directoryItem;
        private readonly ISourceItemCreator _sourceItemCreator;
        private readonly Lazy<IPluginManager> _pluginManager;
        private readonly IFileSystemAccessor _fileSystemAccessor;

        public DiscoverableDirectoryService(
            ISourceItem directoryItem,
            ISourceItemCreator sourceItemCreator,
            Lazy<IPluginManager> pluginManager,
            IFileSystemAccessor fileSystemAccessor)
        {
            _directoryItem = directoryItem;
            _sourceItemCreator = sourceItemCreator;
            _pluginManager = pluginManager;
            _fileSystemAccessor = fileSystemAccessor;
        }

        public void DiscoverDependencies(CancellationToken token)
        {
            DiscoverDirectory(_directoryItem, token);
        }

        private void DiscoverDirectory(ISourceItem directoryItem, CancellationToken token)
        {
            foreach (var directoryPath in _fileSystemAccessor.GetDirectories(directoryItem.AbsolutePath))
            {
                token.ThrowIfCancellationRequested();
                var subdirectoryItem = _sourceItemCreator.GetOrCreateItemReference(directoryPath);
                DiscoverDirectory(subdirectoryItem, token);
                AddDependentItem(directoryItem, subdirectoryItem);
            }

            foreach (var filePath in _fileSystemAccessor.GetFiles(directoryItem.AbsolutePath))
            {
                token.ThrowIfCancellationRequested();
                ISourceItem fileItem;
                if (_pluginManager.Value.IsFileDiscoverable(filePath, out var _))
                {
                    _pluginManager.Value.DiscoverDependencies(filePath, _sourceItemCreator, token, out fileItem);
                }
                else
                {
                    fileItem = _sourceItemCreator.GetOrCreateItemReference(filePath);
                }
                AddDependentItem(directoryItem, fileItem);
            }
        }

        private static void AddDependentItem(ISourceItem directoryItem, ISourceItem item)
        {
            // The creator already links a new item under its parent directory, so only items
            // that are not linked yet are added.
            if (!directoryItem.DependentItems.Contains(item))
            {
                directoryItem.AddDependentItem(item);
            }
        }
    }
}
