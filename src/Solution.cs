using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Contracts;
using NationalInstruments.PackageBuilder.Contracts.Models;
using NationalInstruments.PackageBuilder.DomainObjects.Enums;
using NationalInstruments.PackageBuilder.DomainObjects.Extensions;
using NationalInstruments.PackageBuilder.Engine.Events;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Holds one workspace's input items, their discovered source items, the distributions built
    /// from them with their groups, and the feeds. Changes to the source item set and to the
    /// distribution list are handled here, so distribution items follow their source items.
    /// </summary>
    public class Solution
        : NotifyPropertyChanged, ISolution
    { 
        private readonly ISourceItemCreator sourceItemCreator;
        private readonly ILogger logger;
        private readonly IPluginService pluginService;
        private readonly Func<string, IDistributionGroup> distributionGroupFactory;
        private readonly IBuilder builder;
        private string name;

        public ISourceItemsSet SourceItemsSet { get; set; }

        public ObservableCollection<IFeed> Feeds { get; }

        public ObservableCollection<ISourceItem> InputSourceItems { get; }

        public IEnumerable<ISourceItem> SourceItems => SourceItemsSet;

        public ObservableCollection<IDistribution> Distributions { get; }

        public ObservableCollection<IDistributionGroup> DistributionGroups { get; }

        public bool TestStandMode { get; set; }

        public string SaveLocation { get; set; }

        private List<IConfigurationOption> pluginConfigurationOptions;

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Loaded from the plugin service on first read and cached, so later reads return the same
        /// list, including any edits made to it.
        /// </summary>
        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                if (pluginConfigurationOptions is null)
                {
                    pluginService.GetCopyOfPluginSolutionConfigurationOptions(out pluginConfigurationOptions);
                }
                return pluginConfigurationOptions;
            }
        }

        /// <summary>
        /// The source item set has to exist before the item creator, because the creator is built
        /// for that set. TestStandMode starts true, so all distributions share one group until it
        /// is turned off.
        /// </summary>
        public Solution(string name, ISolutionAggregateService aggregateService)
	    {
	        Name = name;
	        SourceItemsSet = aggregateService.SourceItemsSetFactory();
            sourceItemCreator = aggregateService.SourceItemCreatorFactory(SourceItemsSet);
	        Feeds = new ObservableCollection<IFeed>();
	        InputSourceItems = new ObservableCollection<ISourceItem>();
	        Distributions = new ObservableCollection<IDistribution>();
	        DistributionGroups = new ObservableCollection<IDistributionGroup>();
	        logger = aggregateService.Logger;
	        pluginService = aggregateService.PluginService;
            distributionGroupFactory = aggregateService.DistributionGroupFactory;
            builder = aggregateService.Builder;

            // Watch changes to the underlying source items set.
            SourceItemsSet.CollectionChanged += SourceItemsSetOnCollectionChanged;
            // Watch changes to distributions so that name changed events can be raised.
            Distributions.CollectionChanged += DistributionsOnCollectionChanged;
            TestStandMode = true;
        }

	    #region Public Functions

        /// <summary>
        /// Builds all distribution groups in the solution
        /// </summary>
        /// <param name="token"></param>
        /// <returns>A task.</returns>
        public Task BuildAllDistributionGroupsAsync(CancellationToken token)
        {
            return builder.BuildDistributionGroupsAsync(DistributionGroups, token);
        }

        /// <summary>
        /// Cleans the current built package if it exists
        /// </summary>
        /// <param name="token"></param>
        /// <returns>A task.</returns>
        public Task CleanAllDistributionGroupsAsync(CancellationToken token)
        {
            return builder.CleanDistGroupsAndFeedsAsync(DistributionGroups, Feeds, token);
        }

        /// <summary>
        /// Asynchronously analyzes the specified solution
        /// </summary>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <returns>A task.</returns>
        public Task AnalyzeSolutionAsync(CancellationToken token)
        {
            return builder.AnalyzeDistGroupsAndFeedsAsync(DistributionGroups, token);
        }

        /// <summary>
        /// Cleans the current built package if it exists
        /// </summary>
        /// <param name="distributionGroup">The distribution group to clean.</param>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <returns>A task.</returns>
        public Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return builder.CleanAsync(distributionGroup, token);
        }

        /// <summary>
        /// Asynchronously analyzes all of the distribution groups in the specified solution
        /// </summary>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <returns>A task.</returns>
        public Task AnalyzeAllDistributionGroupsAsync(CancellationToken token)
        {
            return builder.AnalyzeDistributionGroupsAsync(DistributionGroups, token);
        }

        /// <summary>
        /// Asynchronously analyzes the specified distribution group
        /// </summary>
        /// <param name="distributionGroup">The distribution group to analyze.</param>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <returns>A task.</returns>
        public Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return builder.AnalyzeAsync(distributionGroup, token);
        }

        /// <summary>
        /// Asynchronously builds the specified distribution group
        /// </summary>
        /// <param name="distributionGroup">The distribution group to build.</param>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <returns>A task.</returns>
        public Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return builder.BuildAsync(distributionGroup, token);
        }

        /// <summary>
        /// Gets the distribution group that contains the specified <paramref name="distribution"/>
        /// </summary>
        /// <param name="distribution">The distribution to look for.</param>
        /// <returns>The distribution group, or <see langword="null"/> if not found.</returns>
        public IDistributionGroup GetDistributionGroup(IDistribution distribution)
        {
            return DistributionGroups.FirstOrDefault(group => group.Distributions.Contains(distribution));
        }

        /// <summary>
        /// Gets the distribution that contains a particular <see cref="IDistributionItem"/>
        /// </summary>
        /// <param name="distributionItemToFind">The distribution item to look for.</param>
        /// <returns>The distribution, or <see langword="null"/>.</returns>
        public IDistribution GetDistribution(IDistributionItem distributionItemToFind)
        {
            foreach (var distribution in Distributions)
            {
                foreach (var item in distribution.DistributionItems)
                {
                    if (ReferenceEquals(distributionItemToFind, item))
                        return distribution;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the specified absolute paths
        /// </summary>
        /// <param name="paths">The absolute paths.</param>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <returns>A task that contains a list of the new top level <see cref="ISourceItem"/>s that were added.</returns>
        public async Task<IEnumerable<ISourceItem>> AddInputItemsAsync(string[] paths, CancellationToken token)
        {
            // Paths are added one at a time, in order. A path that is already a non-discoverable
            // input gives null and is left out of the result. If a path throws, the paths before
            // it stay added.
            var newItems = new List<ISourceItem>();
            foreach (var path in paths)
            {
                var item = await AddDiscoverableItemAsync(path, token);
                if (item != null)
                    newItems.Add(item);
            }
            return newItems;
        }

        /// <summary>
        /// Adds the specified distribution.
        /// </summary>
        /// <param name="distribution">The distribution to be added.</param>
        public void AddDistribution(IDistribution distribution)
        {
            // Adding to Distributions first raises CollectionChanged, which attaches the
            // name-changed listener before the distribution is placed in a group.
            Distributions.Add(distribution);

            // && binds tighter than ||. Outside TestStand mode every distribution gets a new group
            // of its own. In TestStand mode a group is created only for the first distribution,
            // and later ones join that first group.
            if (TestStandMode && DistributionGroups.Count == 0 || !TestStandMode)
            {
                
                var distributionGroup = distributionGroupFactory("Distribution Group");
                DistributionGroups.Add(distributionGroup);
                distributionGroup.Distributions.Add(distribution);
            }
            else
            {
                var firstDistributionGroup = DistributionGroups.First();
                firstDistributionGroup.Distributions.Add(distribution);
            }
        }

        /// <summary>
        /// Asynchronously adds a top-level item to the input items list that requires discovery before it can be built. 
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        /// <param name="index">The optional index at which to insert the item. If not given, <paramref name="path"/> is added to the end of the list.</param>
        /// <returns>The newly created <see cref="ISourceItem"/>, or <see langword="null"/> if no item was created.</returns>
        public async Task<ISourceItem> AddDiscoverableItemAsync(string path, CancellationToken token, int? index = null)
        {
            // This check runs before anything is changed, so a path that can't be top-level leaves
            // the input list untouched.
            ThrowIfFileCannotBeTopLevel(path);
            // A non-discoverable directory already at this path blocks the add, and the caller
            // gets null.
            if (AnyNonDiscoverableInputItems(path))
                return LogExistingDirectory(path);

            ISourceItem newInputItem;
            // An existing discoverable item at the same path is reused and not inserted again, so
            // index is ignored. Discovery still runs on it below.
            if (AnyInputSourceItems(path))
            {
                // If the file's already in the list, use the existing item.
                newInputItem = FirstInputSourceItem(path);
            }
            else
            {
                newInputItem = CreateDiscoverableItem(path);
                InsertInputSourceItem(newInputItem, index);
            }
            await builder.DiscoverNewInputItemAsync(newInputItem, SourceItemsSet, token);
            return newInputItem;
        }

        /// <summary>
        /// Only files that some plugin supports are checked. A file no plugin supports passes
        /// without error. When the plugin gives a reason, it follows the message on a new line.
        /// </summary>
        private void ThrowIfFileCannotBeTopLevel(string path)
        {
            if (pluginService.IsFileSupportedByAnyPlugin(path))
            {
                if (!pluginService.IsFileDiscoverable(path, out var error))
                {
                    var message = PublicStrings.CannotAddTopLevelInputItem.FormatUserText(path);
                    string exMessage = null;

                    if (!string.IsNullOrEmpty(error))
                    { 
                        LogDetails.CreateString(null, error, true);
                        exMessage = message + "\n" + error;
                    }
                    else
                    {
                        exMessage = message;
                    }

                    throw new Exception(exMessage);
                }
            }
        }

        private ISourceItem CreateDiscoverableItem(string path)
        {
            logger.Info($"Added input item: {path}");

            if (pluginService.HasPlugin(path))
            {
                return sourceItemCreator.GetOrCreateItemReference(path);
            }

            return GetSourceItemWithNoPlugin(path);
        }

        /// <summary>
        /// Adds a top-level item to the input items list that does not need full discovery before it is built.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="index">The optional index at which to insert the item. If not given, <paramref name="path"/> is added to the end of the list.</param>
        public ISourceItem AddUndiscoverableItem(string path, int? index = null)
        {
            // Any input at this path blocks the add, whether it is discoverable or not. The caller
            // then gets null.
            if (AnyInputSourceItems(path))
            {
                return LogExistingDirectory(path);
            }

            var item = CreateUndiscoverableItem(path);
            return InsertInputSourceItem(item, index);
        }

        private ISourceItem CreateUndiscoverableItem(string path)
        {
            return sourceItemCreator.CreateUndiscoverableDirectory(path);
        }

        /// <summary>
        /// The recurring catch all method for the 'else' case of creating distribution items where 
        /// there is no matching plugin for the source item.
        /// </summary>
        private ISourceItem GetSourceItemWithNoPlugin(string path)
        {
            var sourceItem = sourceItemCreator.GetOrCreateItemReference(path);
            logger.Internal(PublicStrings.AddedInputFile + sourceItem.Name);
            return sourceItem;
        }

        /// <summary>
        /// Reset carries no OldItems, so every distribution item is cleared instead of matched one
        /// by one. Add and Replace are ignored here.
        /// </summary>
        private void SourceItemsSetOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (ISourceItem oldItem in e.OldItems)
                    {
                        DeleteOrDisconnectDistributionItemsForSourceItem(oldItem);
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

        /// <summary>
        /// During discovery, matching items are only disconnected, so they stay in their
        /// distribution. GetDisconnectedDistributionItems can then offer them for reconnection, as
        /// ReassignInputItemAsync does. Otherwise they are removed.
        /// </summary>
        private void DeleteOrDisconnectDistributionItemsForSourceItem(ISourceItem sourceItem)
        {
            var distributionItemsInSolution =
                from distribution in Distributions
                select new
                {
                    distribution,
                    distributionItems = distribution.DistributionItems
                        .Where(i => sourceItem.Equals(i.SourceItem)).ToArray()
                };
            foreach (var pair in distributionItemsInSolution)
            {
                var distribution = pair.distribution;
                var deletedItems = pair.distributionItems;
                if (builder.Discovering)
                {
                    foreach (var deletedItem in deletedItems)
                    {
                        deletedItem.Disconnect();
                    }
                }
                else
                {
                    foreach (var deletedItem in deletedItems)
                    {
                        distribution.DistributionItems.Remove(deletedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected top-level input item by removing it from the input items list.
        /// </summary>
        public void DeleteInputItem(ISourceItem itemToDelete)
        {
            // Items that are not top-level inputs are ignored.
            if (!InputSourceItems.Contains(itemToDelete))
                return;

            // The removal must come before the recount, because reference counts are worked out
            // from the inputs that remain. Items left unreferenced are then cleared from the set,
            // and its Remove event cleans up their distribution items.
            InputSourceItems.Remove(itemToDelete);
            logger.Info($"Removed input item: {itemToDelete.AbsolutePath}");

            if (SourceItems.Contains(itemToDelete))
            {
                SourceItemsSet.RecalculateReferenceCountsAndClearUnreferencedItems(InputSourceItems);
            }
            else if (itemToDelete.IsDirectory && !itemToDelete.IsDiscoverable)
            {
                DeleteOrDisconnectDistributionItemsForSourceItem(itemToDelete);
            }
        }

        /// <summary>
        /// Deletes the selected feed.
        /// </summary>
        public void DeleteFeed(IFeed feedToDelete)
        {
            // The feed is removed from the solution and from every package that lists it. A feed
            // that is not in the solution is ignored.
            if (Feeds.Contains(feedToDelete))
            {
                Feeds.Remove(feedToDelete);

                var packagesWithDeletedFeed = 
                    from package in Distributions.OfType<IPackage>()
                    where package.Feeds.Contains(feedToDelete)
                    select package;
                foreach (var package in packagesWithDeletedFeed)
                {
                    package.Feeds.Remove(feedToDelete);
                }
            }
        }
        
        /// <summary>
        /// Discovers the specified <see cref="ISourceItem"/> at <paramref name="path"/>, taking care to start discovery
        /// before attempting to reconnect any distribution items to the new source item.
        /// </summary>
        /// <param name="oldItem">The selected item that will be reassigned and removed from the solution.</param>
        /// <param name="path">The new path to assign to the input item.</param>
        /// <param name="token">A cancellation token used to cancel the operation.</param>
        public async Task ReassignInputItemAsync(ISourceItem oldItem, string path, CancellationToken token)
        {
            // The new item goes in at the old item's position, pushing the old one down by one.
            // For example, old at 2: the new item is inserted at 2, the old moves to 3 and is
            // deleted at the end, so the new item takes its place. oldItem must be an input,
            // because IndexOf gives -1 otherwise.
            var oldItemLocation = InputSourceItems.IndexOf(oldItem);
            var newItem = oldItem.IsDiscoverable
                ? await AddDiscoverableItemAsync(path, token, oldItemLocation)
                : AddUndiscoverableItem(path, oldItemLocation);
            // Both adds give null when the path is already in use; the refusal is logged and the
            // old item stays as it was.
            if (newItem == null)
            {
                return;
            }

            // Reconnect disconnected distribution items to new source items that match.
            builder.ReconnectMatchingDisconnectedItems(oldItem, newItem);

            // This query is lazy. It reads connection state when ReconnectSourceItemDependencies
            // enumerates it.
            var disconnectedItems = GetDisconnectedDistributionItems();
            var reconnectedItems = newItem.ReconnectSourceItemDependencies(oldItem, disconnectedItems);

            if (reconnectedItems.Any())
            {
                var message = LogDetails.CreateList(reconnectedItems.Select(x => $"Reconnected {x.DistributionItem.DestinationRelativePath} to {x.NewItem.AbsolutePath}."), false);
                logger.Info($"Discovery automatically reconnected {reconnectedItems.Count()} distribution items.", Operation.Discover, Duration.Transient, 0, null, message);
            }

            // Only delete old items after everything is done.
            if (!oldItem.Equals(newItem))
                DeleteInputItem(oldItem);
        }

        public void RaisePluginOptionsChanged(IConfigurationOption options)
        {
            pluginService.RaisePluginOptionsChanged(options);
        }

        /// <summary>
        /// Gets all source items where Connected = false on all distributions in the solution.
        /// </summary>
        public IEnumerable<IDistributionItem> GetDisconnectedDistributionItems()
        {
            return Distributions.SelectMany(distribution => distribution.DistributionItems).Where(item => !item.Connected);
        }

        /// <summary>
        /// Refresh comes first so IsMissing reflects the current state. Each distribution item
        /// using this source item is then disconnected or reconnected to match.
        /// </summary>
        public void UpdateConnections(ISourceItem sourceItem)
        {
            sourceItem.Refresh();
            foreach (var item in Distributions.SelectMany(distribution => distribution.DistributionItems.Where(i => sourceItem.Equals(i.SourceItem))))
            {
                if (sourceItem.IsMissing)
                {
                    item.Disconnect();
                }
                else
                {
                    item.Reconnect(sourceItem);
                }
            }
        }

        // Allows plugins to fix distribution group references to the old distribution.
        private void DistributionNameChanged(object sender, NameChangedEventArgs e)
        {
            pluginService.RaiseDistributionNameChanged(this, e.OldName, e.NewName);
        }

        #endregion

        #region Private Helper Functions
        
        /// <summary>
        /// Add and Replace keep name-changed listeners in step with the list. Remove also undoes
        /// the removed distribution's links to source items, feeds and groups.
        /// </summary>
        private void DistributionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddNameChangedEventListenerForNewItems(e);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    RemoveNameChangedEventListenerForOldItems(e);
                    // For each removed distribution: lower the inclusion counts of its source
                    // items, drop its product from each feed that lists it (packages only), and
                    // take it out of its group.
                    foreach (IDistribution deletedDistribution in e.OldItems)
                    {
                        // Decrement the inclusion count for recalculation.
                        foreach (var distributionItem in deletedDistribution.DistributionItems)
                        {
                            // Removes of deleted distribution can be encountered twice for the same source item,
                            // causing null reference exceptions when the count is decremented a second time.
                            if(distributionItem.SourceItem != null) distributionItem.SourceItem.DistributionInclusionCount--;
                        }

                        // When deleting package, remove it from the selected feed as well
                        if (deletedDistribution is IPackage)
                        {
                            // ToList needed to allow for modification of the feed list during the loop
                            foreach(var feed in ((IPackage)deletedDistribution).Feeds.ToList())
                            {
                                // Get the product for the package
                                var packageProduct = feed.Products.OfType<IPackageProduct>().FirstOrDefault(p => p.Package.Equals(deletedDistribution));
                                if(packageProduct != null)
                                {
                                    feed.RemoveProduct(packageProduct);
                                }
                            }
                        }
                    
                        var distributionGroup = GetDistributionGroup(deletedDistribution);
                        distributionGroup.Distributions.Remove(deletedDistribution);
                        // Outside TestStand mode a group left empty goes with its distribution;
                        // a group that still holds others, such as one shared while the mode was
                        // on, stays.
                        if (!TestStandMode && distributionGroup.Distributions.Count == 0)
                            DistributionGroups.Remove(distributionGroup);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    AddNameChangedEventListenerForNewItems(e);
                    RemoveNameChangedEventListenerForOldItems(e);
                    break;
            }
        }

        private void AddNameChangedEventListenerForNewItems(NotifyCollectionChangedEventArgs e)
        {
            foreach (IDistribution newItem in e.NewItems)
            {
                NameChangedWeakEventManager.AddHandler(newItem, DistributionNameChanged);
            }
        }

        private void RemoveNameChangedEventListenerForOldItems(NotifyCollectionChangedEventArgs e)
        {
            foreach (IDistribution oldItem in e.OldItems)
            {
                NameChangedWeakEventManager.RemoveHandler(oldItem, DistributionNameChanged);
            }
        }

        /// <summary>
        /// A null index appends. Otherwise the index must be between 0 and the current count.
        /// </summary>
        private ISourceItem InsertInputSourceItem(ISourceItem item, int? index)
        {
            var insertIndex = index ?? InputSourceItems.Count;
            InputSourceItems.Insert(insertIndex, item);
            return item;
        }

        private bool AnyNonDiscoverableInputItems(string path)
        {
            return InputSourceItems.Where(item => !item.IsDiscoverable)
                .Any(item => item.AbsolutePath.PathEquals(path));
        }

        private bool AnyInputSourceItems(string path)
        {
            return InputSourceItems.Any(item => item.AbsolutePath.PathEquals(path));
        }

        private ISourceItem FirstInputSourceItem(string path)
        {
            return InputSourceItems.First(item => item.AbsolutePath.PathEquals(path));
        }

        /// <summary>
        /// Returns null so callers can treat the path as not added.
        /// </summary>
        private ISourceItem LogExistingDirectory(string path)
        {
            var errorMessage = PublicStrings.CannotAddDuplicateDirectories + path;
            logger.Info(errorMessage);
            return null;
        }

        #endregion
    }
}
