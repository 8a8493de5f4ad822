/*
 * Models one input file or directory as a node in a dependency graph. Each parent and dependent
 * link is stored on both ends. The node also tracks whether its path is missing, whether it is
 * virtual and how many distributions include it. Two items are equal when they have the same path
 * and the same discoverability. The reconnector is built with this item as the new item, so
 * reassignment can move dependencies from an old item onto it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class SourceItem : ModelBase, ISourceItem, IEquatable<SourceItem>
    {
        /// <summary>
        /// Set from outside. IsInDistribution follows it.
        /// </summary>
        private int _distributionInclusionCount;
        private bool _isInDistribution;
        /// <summary>
        /// Guards MakeVirtual so virtual status can be set only once and is never cleared.
        /// </summary>
        private bool _isVirtualSet;
        private List<IConfigurationOption> _pluginConfigurationOptions;

        private readonly IPluginManager _pluginManager;
        private readonly Func<ISourceItem, IReconnector> _reconnectorFactory;
        private readonly IFileSystemAccessor _fileSystemAccessor;
        private readonly ObservableCollection<ISourceItem> _parentItems;
        private readonly ObservableCollection<ISourceItem> _dependentItems;
        private bool _isMissing;

        public SourceItem(string relativePath,
                          string absolutePath,
                          bool isDiscoverable,
                          IPluginManager pluginManager,
                          IPropertyValidator propertyValidator,
                          Reconnector.Factory reconnectorFactory,
                          IFileSystemAccessor fileSystemAccessor)
            : base(propertyValidator)
        {
            RelativePath = relativePath;
            AbsolutePath = absolutePath;
            // Falls back to the relative path when no absolute path is given.
            Name = fileSystemAccessor.GetFileName(string.IsNullOrEmpty(AbsolutePath) ? RelativePath : AbsolutePath);
            PluginWillStage = false;

            _parentItems = new ObservableCollection<ISourceItem>();
            ParentItems = new ReadOnlyObservableCollection<ISourceItem>(_parentItems);

            _dependentItems = new ObservableCollection<ISourceItem>();
            DependentItems = new ReadOnlyObservableCollection<ISourceItem>(_dependentItems);

            TransientDependencies = new HashSet<ITransientDependency>();
            ExcludedDependentFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _pluginManager = pluginManager;
            // Binds this item as the new side, so callers supply only the old item.
            _reconnectorFactory = oldItem => reconnectorFactory(oldItem, this);
            IsDiscoverable = isDiscoverable;
            // Uses the parameter because the field is assigned below.
            IsMissing = !fileSystemAccessor.PathExists(AbsolutePath);

            _fileSystemAccessor = fileSystemAccessor;
        }

        public string RelativePath { get; set; }
        public string AbsolutePath { get; }
        public string DirectoryName => _fileSystemAccessor.GetDirectoryName(AbsolutePath);

        public bool IsProxyForParentDirectory { get; set; }

        public bool PluginWillStage { get; set; }

        public ReadOnlyObservableCollection<ISourceItem> ParentItems { get; }
        public ReadOnlyObservableCollection<ISourceItem> DependentItems { get; }

        public ISet<ITransientDependency> TransientDependencies { get; }
        public ISet<string> ExcludedDependentFiles { get; }

        public sealed override string Name { get; set; }

        public bool IsDiscoverable { get; }

        /// <summary>
        /// Virtual items count as directories without asking the file system.
        /// </summary>
        public bool IsDirectory => IsVirtual || _fileSystemAccessor.IsDirectory(AbsolutePath);

        public bool IsVirtual { get; private set; }

        public bool IsMissing
        {
            get => _isMissing;
            private set => SetProperty(ref _isMissing, value);
        }

        public bool IsInDistribution
        {
            get => _isInDistribution;
            private set => SetProperty(ref _isInDistribution, value);
        }

        public int DistributionInclusionCount
        {
            get => _distributionInclusionCount;
            set
            {
                if (_distributionInclusionCount != value)
                {
                    _distributionInclusionCount = value;
                    // Any positive count means included. Example: going from 2 to 0 sets
                    // IsInDistribution to false, and going from 0 to 1 sets it to true.
                    IsInDistribution = _distributionInclusionCount > 0;
                }
            }
        }

        public bool IsAnyDependentItemInDistribution
        {
            get
            {
                if (IsInDistribution)
                {
                    return true;
                }

                // Searches DependentItems and, through each item's own DependentItems, the levels
                // below, stopping at the first one that is included.
                return DependentItems?.FirstOrDefaultInTree(x => x.DependentItems, x => x.IsInDistribution) != null;
            }
        }

        /// <summary>
        /// Filled by the plugin manager on first read and cached for this item.
        /// </summary>
        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                if (_pluginConfigurationOptions == null)
                {
                    _pluginManager.GetCopyOfPluginSourceItemConfigurationOptions(out _pluginConfigurationOptions);
                }
                return _pluginConfigurationOptions;
            }
        }

        public IEnumerable<ISourceItem> NonMissingDependencies
        {
            get
            {
                return DependentItems.Where(x => !x.IsMissing);
            }
        }

        public void MakeVirtual()
        {
            if (!_isVirtualSet)
            {
                // A virtual item is never missing, and Refresh keeps it that way.
                IsVirtual = true;
                IsMissing = false;
                _isVirtualSet = true;
            }
        }

        public virtual IEnumerable<ReconnectionData> ReconnectDependencies(ISourceItem oldItem, IEnumerable<IDistributionItem> disconnectedItems)
        {
            return _reconnectorFactory(oldItem).ReconnectDependencies(disconnectedItems);
        }

        /// <summary>
        /// Stores the link on both ends, so ParentItems and DependentItems stay consistent.
        /// RemoveDependentItem undoes both ends.
        /// </summary>
        public void AddDependentItem(SourceItem item)
        {
            item._parentItems.Add(this);
            _dependentItems.Add(item);
        }

        /// <summary>
        /// Interface callers are routed to the typed method through an `as` cast.
        /// </summary>
        void ISourceItem.AddDependentItem(ISourceItem item)
        {
            AddDependentItem(item as SourceItem);
        }

        public void RemoveDependentItem(SourceItem item)
        {
            item._parentItems.Remove(this);
            _dependentItems.Remove(item);
        }

        void ISourceItem.RemoveDependentItem(ISourceItem itemToRemove)
        {
            RemoveDependentItem(itemToRemove as SourceItem);
        }

        public void ClearDependentItems()
        {
            // Iterates over a copy, because RemoveDependentItem changes _dependentItems and
            // changing a collection while enumerating it throws.
            foreach (var dependentItem in _dependentItems.ToArray())
            {
                RemoveDependentItem(dependentItem as SourceItem);
            }
        }

        public void Refresh()
        {
            if (IsVirtual)
            {
                IsMissing = false;
                return;
            }

            IsMissing = !_fileSystemAccessor.PathExists(AbsolutePath);
        }

        /// <summary>
        /// The path is computed from this item's directory, not from the item path itself.
        /// </summary>
        public string GetRelativePathTo(ISourceItem sourceItem)
        {
            return PathExtensions.MakeRelativePathTo(DirectoryName, sourceItem.AbsolutePath);
        }

        public IEnumerable<ISourceItem> GetParentFileItems()
        {
            // Walks upward only through virtual or directory parents and yields only file items.
            // Example: file A has directory D as a parent, and D has file F as a parent. The
            // result is F. D is passed through, and F's own parents are not visited.
            foreach (var item in _parentItems.GetUniqueTreeNodes(
                item => (item.IsVirtual || item.IsDirectory) ? item.ParentItems : Enumerable.Empty<ISourceItem>())
                )
            {
                if (!item.IsVirtual && !item.IsDirectory)
                {
                    yield return item;
                }
            }
        }

        public IEnumerable<ISourceItem> GetDependentFileItems()
        {
            foreach (var item in _dependentItems.GetUniqueTreeNodes(
                item => (item.IsVirtual || item.IsDirectory) ? item.DependentItems : Enumerable.Empty<ISourceItem>())
                )
            {
                if (!item.IsVirtual && !item.IsDirectory)
                {
                    yield return item;
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SourceItem);
        }

        public override int GetHashCode()
        {
            // Uppercasing makes paths that differ only in letter case hash alike. Discoverability
            // is left out, so a discoverable item and an undiscoverable item for one path share a
            // hash but are not equal.
            return AbsolutePath.ToUpperInvariant().GetHashCode() * 557;
        }

        public bool Equals(SourceItem other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other == null)
            {
                return false;
            }

            // A discoverable item and an undiscoverable item for the same path are different
            // items.
            return PathExtensions.PathEquals(AbsolutePath, other.AbsolutePath) &&
                   IsDiscoverable == other.IsDiscoverable;
        }
    }
}
