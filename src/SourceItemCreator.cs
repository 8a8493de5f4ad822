using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Creates source items in one set, or returns the item the set already holds for a path.
    /// </summary>
    public class SourceItemCreator : ISourceItemCreator
    {
        private readonly ISourceItemsSet _sourceItemsSet;
        private readonly Func<string, string, bool, ISourceItem> _sourceItemFactory;
        private readonly IFileSystemAccessor _fileSystemAccessor;

        public SourceItemCreator(
            ISourceItemsSet sourceItemsSet,
            Func<string, string, bool, ISourceItem> sourceItemFactory,
            IFileSystemAccessor fileSystemAccessor)
        {
            _sourceItemsSet = sourceItemsSet;
            _sourceItemFactory = sourceItemFactory;
            _fileSystemAccessor = fileSystemAccessor;
        }

        public bool SourceItemExists(string absolutePath)
        {
            return _sourceItemsSet.Contains(absolutePath);
        }

        public ISourceItem GetOrCreateItemReference(string path, bool isVirtual = false)
        {
            if (_sourceItemsSet.Contains(path))
            {
                return _sourceItemsSet[path];
            }

            var item = CreateItemReference(path);
            if (isVirtual)
            {
                item.MakeVirtual();
            }

            // A new item is linked under the item of its parent directory, which is created when
            // the set has none. That parent is not linked further up.
            var parentPath = _fileSystemAccessor.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(parentPath))
            {
                var parentItem = _sourceItemsSet.Contains(parentPath) ? _sourceItemsSet[parentPath] : CreateItemReference(parentPath);
                parentItem.AddDependentItem(item);
            }
            return item;
        }

        public ISourceItem CreateUndiscoverableDirectory(string absolutePath)
        {
            // The set only holds discoverable items, so this one stays outside it.
            return _sourceItemFactory(absolutePath, absolutePath, false);
        }

        private ISourceItem CreateItemReference(string absolutePath)
        {
            // The absolute path also stands as the relative path: a rooted path is read back
            // unchanged when a saved solution is opened.
            var item = _sourceItemFactory(absolutePath, absolutePath, true);
            _sourceItemsSet.AddItemReference(item);
            return item;
        }
    }
}
