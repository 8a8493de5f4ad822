/*
 * Holds one package-building solution: its input items, the source-item set derived from them,
 * feeds, distributions and the groups that carry distributions, and passes build, clean and
 * analyze requests on to the builder. Adding input items checks every path before inserting any
 * item, then runs discovery on the batch. Removals from the source-item set and from Distributions
 * arrive as collection-change events, and the handlers then delete or disconnect the matching
 * distribution items, detach removed packages from their feeds and drop emptied groups. During
 * discovery, lost sources only disconnect their distribution items, so reassigning an input item
 * can later reconnect them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class Solution : NotifyPropertyChanged, ISolution
    {
        /// <summary>
        /// Created from SourceItemsSet in the constructor, so it works against this solution's own
        /// set.
        /// </summary>
        private readonly ISourceItemCreator _sourceItemCreator;
        private readonly ILogger _logger;
        private readonly IPluginManager _pluginManager;
        private readonly Func<string, IDistributionGroup> _distributionGroupFactory;
        private readonly IBuilder _builder;

        private string _name;
        private List<IConfigurationOption> _pluginConfigurationOptions;

        /// <summary>
        /// The set is created before the item creator because the creator factory takes the set.
        /// Both collection handlers are attached here, so every later change to SourceItemsSet or
        /// Distributions goes through them. TestStandMode starts on, which makes new distributions
        /// share a single group.
        /// </summary>
        public Solution(string name, ISolutionAggregateService aggregateService)
        {
            Name = name;
            SourceItemsSet = aggregateService.SourceItemsSetFactory();
            _sourceItemCreator = aggregateService.SourceItemCreatorFactory(SourceItemsSet);
            Feeds = new ObservableCollection<IFeed>();
            InputSourceItems = new ObservableCollection<ISourceItem>();
            Distributions = new ObservableCollection<IDistribution>();
            DistributionGroups = new ObservableCollection<IDistributionGroup>();
            _logger = aggregateService.Logger;
            _pluginManager = aggregateService.PluginManager;
            _distributionGroupFactory = aggregateService.DistributionGroupFactory;
            _builder = aggregateService.Builder;
            SourceItemsSet.CollectionChanged += SourceItemsSetOnCollectionChanged;
            Distributions.CollectionChanged += DistributionsOnCollectionChanged;
            TestStandMode = true;
        }

        /// <summary>
        /// The setter does not move the CollectionChanged handler or the item creator to a new set.
        /// </summary>
        public ISourceItemsSet SourceItemsSet { get; set; }
        public ObservableCollection<IFeed> Feeds { get; }
        public ObservableCollection<ISourceItem> InputSourceItems { get; }
        /// <summary>
        /// Reads straight through to SourceItemsSet, so it shows the current contents of the set
        /// and not a snapshot.
        /// </summary>
        public IEnumerable<ISourceItem> SourceItems => SourceItemsSet;
        public ObservableCollection<IDistribution> Distributions { get; }
        public ObservableCollection<IDistributionGroup> DistributionGroups { get; }
        public bool TestStandMode { get; set; }
        public string SaveLocation { get; set; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Filled by the plugin manager on first read and cached in the field. Every later read
        /// returns that same list.
        /// </summary>
        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                if (_pluginConfigurationOptions == null)
                {
                    _pluginManager.GetCopyOfPluginSolutionConfigurationOptions(out _pluginConfigurationOptions);
                }
                return _pluginConfigurationOptions;
            }
        }

        public Task BuildAllDistributionGroupsAsync(CancellationToken token)
        {
            return _builder.BuildDistributionGroupsAsync(DistributionGroups, token);
        }

        public Task CleanAllDistributionGroupsAsync(CancellationToken token)
        {
            // Unlike the build call, cleaning also receives the solution's feeds.
            return _builder.CleanDistributionGroupsAndFeedsAsync(DistributionGroups, Feeds, token);
        }

        public Task AnalyzeSolutionAsync(CancellationToken token)
        {
            return _builder.AnalyzeDistributionGroupsAndFeedsAsync(DistributionGroups, token);
        }

        public Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return _builder.CleanAsync(distributionGroup, token);
        }

        public Task AnalyzeAllDistributionGroupsAsync(CancellationToken token)
        {
            return _builder.AnalyzeDistributionGroupsAsync(DistributionGroups, token);
        }

        public Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return _builder.AnalyzeAsync(distributionGroup, token);
        }

        public Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return _builder.BuildAsync(distributionGroup, token);
        }

        /// <summary>
        /// Matches by reference, not by Equals, so an equal but separate item finds nothing.
        /// Distributions are searched in order and the first one holding the item wins. The result
        /// is null when no distribution holds it.
        /// </summary>
        public IDistribution GetDistribution(IDistributionItem distributionItemToFind)
        {
            foreach (IDistribution distribution in Distributions)
            {
                foreach (IDistributionItem item in distribution.DistributionItems)
                {
                    if (ReferenceEquals(distributionItemToFind, item))
                    {
                        return distribution;
                    }
                }
            }
            return null;
        }

        public void AddDistribution(IDistribution distribution)
        {
            Distributions.Add(distribution);
            // Outside TestStandMode every distribution gets its own new group. In that mode only
            // the first one does, and later ones join the first group. Example: in TestStandMode,
            // adding A then B gives one group holding A and B. With the mode off, the same adds
            // give two groups.
            if (TestStandMode && DistributionGroups.Count == 0 || !TestStandMode)
            {
                var group = _distributionGroupFactory("Distribution Group");
                DistributionGroups.Add(group);
                group.Distributions.Add(distribution);
            }
            else
            {
                DistributionGroups.First().Distributions.Add(distribution);
            }
        }

        /// <summary>
        /// Returns null, not an empty list, if any path matches an existing non-discoverable input
        /// item; a refused batch inserts nothing. Paths already present are reused rather than
        /// duplicated.
        /// </summary>
        public async Task<IEnumerable<ISourceItem>> AddDiscoverableItemsAsync(IEnumerable<string> paths, CancellationToken token, int? index = null)
        {
            // Materialized once, so both loops below walk the same paths and a lazy sequence is
            // not enumerated twice.
            paths = paths.ToList();
            foreach (var path in paths)
            {
                // Throws DiscoveryException before anything is inserted, so an invalid path
                // aborts the whole batch.
                ThrowIfFileCannotBeTopLevel(path);

                if (AnyNonDiscoverableInputItems(path))
                {
                    LogExistingDirectory(path);
                    return null;
                }
            }

            var newInputItems = new List<ISourceItem>();
            foreach (var path in paths)
            {
                // A path no working plugin supports is still added. The gap is only logged.
                if (!_pluginManager.IsFileSupportedByNonFailedPlugin(path))
                {
                    _logger.Internal(PublicStrings.NoPluginFound
                        .FormatUserText(path));
                }

                // The existing item is reused without advancing index, so only newly created items
                // take up insert positions.
                if (AnyInputSourceItems(path))
                {
                    newInputItems.Add(FirstInputSourceItem(path));
                }
                else
                {
                    var item = CreateDiscoverableItem(path);
                    // With an index, the paths are inserted one after another, in their order.
                    InsertInputSourceItem(item, index++);
                    newInputItems.Add(item);
                }
            }

            // Reused items are part of the list too, so discovery runs on them again.
            await _builder.DiscoverInputItemsAsync(newInputItems, SourceItemsSet, token);

            return newInputItems;
        }

        /// <summary>
        /// ToList forces the inserts to happen now and only once, because the lambda inserts items
        /// and advances the captured index. index advances only when an item is inserted. Example:
        /// index 2 and paths [a, b], with a already present: the result is [null, b] and b goes to
        /// position 2. A null index stays null, so items are appended.
        /// </summary>
        public IEnumerable<ISourceItem> AddUndiscoverableDirectories(IEnumerable<string> paths, int? index = null)
        {
            return paths.Select(path => AnyInputSourceItems(path)
                ? LogExistingDirectory(path)
                : InsertInputSourceItem(_sourceItemCreator.CreateUndiscoverableDirectory(path), index++)).ToList();
        }

        /// <summary>
        /// Does nothing for items that are not top-level inputs.
        /// </summary>
        public void DeleteInputItem(ISourceItem itemToDelete)
        {
            if (!InputSourceItems.Contains(itemToDelete))
            {
                return;
            }
            InputSourceItems.Remove(itemToDelete);
            _logger.Info($"Removed input item: {itemToDelete.AbsolutePath}");
            // Items in the set have their reference counts recalculated against the remaining
            // inputs, and any removals from the set reach SourceItemsSetOnCollectionChanged.
            // Undiscoverable directories are not in the set, so their distribution items are
            // handled directly here.
            if (SourceItemsSet.Contains(itemToDelete))
            {
                SourceItemsSet.RecalculateReferenceCountsAndClearUnreferencedItems(InputSourceItems);
            }
            else if (itemToDelete.IsDirectory && !itemToDelete.IsDiscoverable)
            {
                DeleteOrDisconnectDistributionItemsForSourceItem(itemToDelete);
            }
        }

        public void DeleteFeed(IFeed feedToDelete)
        {
            if (Feeds.Contains(feedToDelete))
            {
                Feeds.Remove(feedToDelete);

                // Remove the feed from the feed list of every package that uses it.
                foreach (var package in Distributions.OfType<IPackage>().Where(x => x.Feeds.Contains(feedToDelete)))
                {
                    package.Feeds.Remove(feedToDelete);
                }
            }
        }

        public async Task ReassignInputItemAsync(ISourceItem oldItem, string path, CancellationToken token)
        {
            // The new item is inserted at the old item's position, which pushes the old item down
            // by one until it is deleted below.
            var index = InputSourceItems.IndexOf(oldItem);

            // AddDiscoverableItemAsync yields null when the path is already used by a
            // non-discoverable item, and AddUndiscoverableDirectory yields null when the path is
            // already present; the refusal is logged and the old item stays as it was.
            var newItem = oldItem.IsDiscoverable
                ? await AddDiscoverableItemAsync(path, token, index)
                : AddUndiscoverableDirectory(path, index);
            if (newItem == null)
            {
                return;
            }

            // The builder reconnects matching items first. The reconnector then works on the
            // distribution items that are still disconnected.
            _builder.ReconnectMatchingDisconnectedItems(oldItem, newItem);

            var disconnectedItems = GetDisconnectedDistributionItems();
            var reconnectionData = newItem.ReconnectDependencies(oldItem, disconnectedItems).ToList();
            if (reconnectionData.Any())
            {
                var logDetails = LogDetails.CreateList(reconnectionData.Select(
                    x => $"Reconnected {x.DistributionItem.DestinationRelativePath}" +
                         $" to {x.NewItem.AbsolutePath}."), false);

                _logger.Info($"Discovery automatically reconnected {reconnectionData.Count()} distribution items.", Operation.Discover, logDetails: logDetails);
            }

            // Reusing a discoverable path returns the old item itself. In that case the item must
            // stay in the inputs.
            if (!oldItem.Equals(newItem))
            {
                DeleteInputItem(oldItem);
            }
        }

        public void RaisePluginOptionsChanged(IConfigurationOption options)
        {
            _pluginManager.RaisePluginOptionsChanged(options);
        }

        /// <summary>
        /// Lazy: the query is evaluated each time it is enumerated, so it reflects the connections
        /// at that moment.
        /// </summary>
        public IEnumerable<IDistributionItem> GetDisconnectedDistributionItems()
        {
            return Distributions.SelectMany(distribution => distribution.DistributionItems).Where(item => !item.Connected);
        }

        /// <summary>
        /// Refresh runs first so IsMissing matches the file system before each matching
        /// distribution item is disconnected or reconnected. Matching uses Equals, which compares
        /// the path and discoverability.
        /// </summary>
        public void UpdateConnections(ISourceItem sourceItem)
        {
            sourceItem.Refresh();
            foreach (var distributionItem in Distributions.SelectMany(distribution => distribution.DistributionItems.Where(i => sourceItem.Equals(i.SourceItem))))
            {
                if (sourceItem.IsMissing)
                {
                    distributionItem.Disconnect();
                }
                else
                {
                    distributionItem.Reconnect(sourceItem);
                }
            }
        }

        private async Task<ISourceItem> AddDiscoverableItemAsync(string path, CancellationToken token, int? index = null)
        {
            // Passes on the null result of a refused batch.
            return (await AddDiscoverableItemsAsync(new[] { path }, token, index))?.FirstOrDefault();
        }

        private ISourceItem AddUndiscoverableDirectory(string path, int? index = null)
        {
            return AddUndiscoverableDirectories(new[] { path }, index).First();
        }

        private void DistributionNameChanged(object sender, NameChangedEventArgs e)
        {
            _pluginManager.RaiseDistributionNameChanged(this, e.OldName, e.NewName);
        }

        /// <summary>
        /// Only files some plugin supports are checked here. Unsupported files pass this check and
        /// are only logged later. A non-empty reason is appended after a blank line.
        /// </summary>
        private void ThrowIfFileCannotBeTopLevel(string path)
        {
            if (_pluginManager.IsFileSupportedByAnyPlugin(path) &&
                !_pluginManager.IsFileDiscoverable(path, out var reason))
            {
                var message = PublicStrings.CannotAddTopLevelInputItem
                    .FormatUserText(path);

                throw new DiscoveryException(string.IsNullOrEmpty(reason) ?
                    message :
                    $"{message}\n\n{reason}");
            }
        }

        private ISourceItem CreateDiscoverableItem(string path)
        {
            _logger.Info(PublicStrings.AddedInputFile + path);
            return _sourceItemCreator.GetOrCreateItemReference(path, false);
        }

        private void SourceItemsSetOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Replace events need no work here. Reset clears the items of every
            // distribution, not only those tied to particular source items.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (ISourceItem sourceFile in e.OldItems)
                    {
                        DeleteOrDisconnectDistributionItemsForSourceItem(sourceFile);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (var distribution in Distributions)
                    {
                        distribution.DistributionItems.Clear();
                    }
                    break;
            }
        }

        private void DeleteOrDisconnectDistributionItemsForSourceItem(ISourceItem sourceItem)
        {
            // Copied to an array first, so the loops below do not enumerate DistributionItems
            // while Disconnect or Delete act on its items.
            var associatedDistributionItems = Distributions.SelectMany(distribution =>
                distribution.DistributionItems.Where(i => sourceItem.Equals(i.SourceItem))).ToArray();

            // While discovery runs, the items are only disconnected so that a reassignment can
            // reconnect them. Otherwise they are deleted.
            if (_builder.Discovering)
            {
                foreach (var distributionItem in associatedDistributionItems)
                {
                    distributionItem.Disconnect();
                }
            }
            else
            {
                foreach (var distributionItem in associatedDistributionItems)
                {
                    distributionItem.Delete();
                }
            }
        }

        private void DistributionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;
                case NotifyCollectionChangedAction.Add:
                    AddNameChangedEventListenerForNewItems(e);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveNameChangedEventListenerForOldItems(e);
                    foreach (IDistribution deletedDistribution in e.OldItems)
                    {
                        var deletedPackage = deletedDistribution as IPackage;
                        if (deletedPackage != null)
                        {
                            // Each feed of a removed package loses the product that refers to that
                            // package. The feed list is copied before the loop.
                            foreach (var feed in deletedPackage.Feeds.ToList())
                            {
                                var productToRemove = feed.Products
                                    .OfType<IPackageProduct>()
                                    .FirstOrDefault(p => p.Package.Equals(deletedDistribution));

                                if (productToRemove != null)
                                {
                                    feed.RemoveProduct(productToRemove);
                                }
                            }
                        }

                        // The removed distribution leaves its group in every mode. Only the
                        // group's removal depends on the mode.
                        var distributionGroup = this.GetDistributionGroup(deletedDistribution);
                        distributionGroup.Distributions.Remove(deletedDistribution);
                        // Outside TestStandMode a group left empty goes with its distribution; a
                        // group that still holds others, such as one shared while the mode was on,
                        // stays. In that mode the shared group stays even when empty.
                        if (!TestStandMode && distributionGroup.Distributions.Count == 0)
                        {
                            DistributionGroups.Remove(distributionGroup);
                        }
                    }

                    break;
                // The new items get handlers and the old items lose theirs, so only distributions
                // currently in the list report name changes.
                case NotifyCollectionChangedAction.Replace:
                    AddNameChangedEventListenerForNewItems(e);
                    RemoveNameChangedEventListenerForOldItems(e);
                    break;
            }
        }

        private void AddNameChangedEventListenerForNewItems(NotifyCollectionChangedEventArgs e)
        {
            foreach (IDistribution distribution in e.NewItems)
            {
                // Goes through the weak event manager, so the subscription does not on its own
                // keep the distribution and this solution connected by a strong handler reference.
                NameChangedWeakEventManager.AddHandler(distribution, DistributionNameChanged);
            }
        }

        private void RemoveNameChangedEventListenerForOldItems(NotifyCollectionChangedEventArgs e)
        {
            foreach (IDistribution distribution in e.OldItems)
            {
                NameChangedWeakEventManager.RemoveHandler(distribution, DistributionNameChanged);
            }
        }

        private ISourceItem InsertInputSourceItem(ISourceItem item, int? index)
        {
            // A null index appends at the end.
            InputSourceItems.Insert(index ?? InputSourceItems.Count, item);
            return item;
        }

        private bool AnyNonDiscoverableInputItems(string path)
        {
            return InputSourceItems.Where(item => !item.IsDiscoverable).
                Any(item => PathExtensions.PathEquals(item.AbsolutePath, path));
        }

        private bool AnyInputSourceItems(string path)
        {
            return InputSourceItems.Any(item => PathExtensions.PathEquals(item.AbsolutePath, path));
        }

        private ISourceItem FirstInputSourceItem(string path)
        {
            return InputSourceItems.First(item => PathExtensions.PathEquals(item.AbsolutePath, path));
        }

        /// <summary>
        /// Returns null so that callers can use it directly as the result for a refused path.
        /// </summary>
        private ISourceItem LogExistingDirectory(string path)
        {
            _logger.Info(PublicStrings.CannotAddDuplicateDirectories + path);
            return null;
        }
    }
}
