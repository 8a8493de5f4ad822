/*
 * Runs dependency discovery for a set of input items and folds the results into the current
 * solution's source items. Discovery happens in a fresh item set with its own creator, bracketed
 * by plugin pre- and post-discovery calls, and each input path is routed to directory discovery,
 * plugin discovery or a plain item reference. The per-input results are then merged into the
 * existing items, matched by absolute path through a tracking object that lives for one call and
 * holds the known-item map, the already-merged set and the change lists. Reference counts are
 * recalculated from the merged graph, and the collected changes are logged last.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Threading;
using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// This class provides the standard way to run discovery across multiple
    /// file system items.  We use this class so that mutiple operations can
    /// share the same discovery instance (allowing them to share caching data
    /// and result in better performance).
    /// 
    /// It also has the ability to centralize our error handling logic.
    /// </summary>
    public class DiscoveryService : IDiscoveryService
    {
        private readonly ISolutionProvider _solutionProvider;
        /// <summary>
        /// Each discovery pass gets its own item set from the first factory and a creator bound to
        /// that set from the second.
        /// </summary>
        private readonly Func<ISourceItemsSet> _sourceItemsSetFactory;
        private readonly Func<ISourceItemsSet, ISourceItemCreator> _sourceItemCreatorFactory;
        private readonly DiscoverableDirectoryService.Factory _discoverableDirectoryFactory;
        private readonly IPluginManager _pluginManager;
        private readonly ILogger _logger;
        private readonly IBuilder _builder;
        private readonly IDiscoveryExclusion _discoveryExclusion;
        private readonly IFileSystemAccessor _fileSystemAccessor;

        public DiscoveryService(
            ISolutionProvider solutionProvider,
            Func<ISourceItemsSet> sourceItemsSetFactory,
            Func<ISourceItemsSet, ISourceItemCreator> sourceItemCreatorFactory,
            DiscoverableDirectoryService.Factory discoverableDirectoryFactory,
            IBuilder builder,
            IPluginManager pluginManager,
            IDiscoveryExclusion discoveryExclusion,
            ILogger logger,
            IFileSystemAccessor fileSystemAccessor)
        {
            _solutionProvider = solutionProvider;
            _sourceItemsSetFactory = sourceItemsSetFactory;
            _sourceItemCreatorFactory = sourceItemCreatorFactory;
            _discoverableDirectoryFactory = discoverableDirectoryFactory;
            _pluginManager = pluginManager;
            _discoveryExclusion = discoveryExclusion;
            _logger = logger;
            _builder = builder;
            _fileSystemAccessor = fileSystemAccessor;
        }

        /// <summary>
        /// Discovers dependencies for the given set of input items, and can be stopped using
        /// the provided cancellation token.
        /// </summary>
        /// <param name="inputItems">Array of items to run discovery on</param>
        /// <param name="token">Token that can be used to cancel this operation.</param>
        /// <param name="sourceItemsRemoved">Items removed after discoving inputItems.</param>
        /// <exception cref="System.OperationCanceledException ">Thrown when the cancellation token is canceled while this operation is still in progress.</exception>
        public void DiscoverInputItems(IEnumerable<ISourceItem> inputItems, CancellationToken token, out IEnumerable<ISourceItem> sourceItemsRemoved)
        {
            // The solution is read once, so seeding, merging and recounting below all work on the
            // same instance.
            ISolution solution = _solutionProvider.Solution;
            // Tracking data is created per call, so the known-item map, the merged-path set and
            // the change lists never carry over between calls.
            var mergeData = new DiscoveryMergeTrackingData(_logger);

            // Seeding known items first lets the merge link existing instances by path instead of
            // adopting the session copies.
            AddSolutionSourceItemsToMergeDataKnownItems(solution, mergeData);

            List<ISourceItem> discoveryResults;
            // Results hold one entry per input, in input order, which the position-based pairing
            // in the merge depends on.
            DiscoverDependencies(inputItems, token, out discoveryResults);
            // Exclusion runs on the session results before merging, so whatever it changes in them
            // is what the merge sees.
            _discoveryExclusion.Exclude(discoveryResults, token);
            // Each input is treated as the existing item and is updated in place from its
            // discovered counterpart.
            MergeSourceItemsWithDiscoveryResults(inputItems, discoveryResults, mergeData);

            // Counts are recomputed from the non-missing input items plus every known item,
            // including those adopted during the merge; the result is handed back as the removed
            // items.
            sourceItemsRemoved = solution.SourceItemsSet.RecalculateReferenceCountsIncludingNewItems(
                solution.InputSourceItems.Where(item => !item.IsMissing), mergeData.KnownItems.Values);

            // Logging runs last so the tables cover the whole merge, including changes found deep
            // in the recursion.
            mergeData.DiscoveryDependencyChanges.LogDiscoveryDependencyChanges();
        }

        /// <summary>
        /// Routing order matters: a directory never reaches the plugin check, and a path that no
        /// plugin reports as discoverable still gets an item reference from the creator.
        /// </summary>
        public void DiscoverDependencies(string filePath, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem discoveredSourceItem)
        {
            if (_fileSystemAccessor.IsDirectory(filePath))
            {
                DiscoverDirectoryDependencies(filePath, sourceItemCreator, token, out discoveredSourceItem);
            }
            else if (_pluginManager.IsFileDiscoverable(filePath, out var _))
            {
                _pluginManager.DiscoverDependencies(filePath, sourceItemCreator, token, out discoveredSourceItem);
            }
            else
            {
                discoveredSourceItem = sourceItemCreator.GetOrCreateItemReference(filePath);
            }
        }

        private void DiscoverDirectoryDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem discoveredSourceItem)
        {
            // The check comes before the item is created, so a cancelled run starts no further
            // directory work.
            token.ThrowIfCancellationRequested();
            try
            {
                discoveredSourceItem = sourceItemCreator.GetOrCreateItemReference(path);
                // The directory service is built around the item just referenced and uses the same
                // creator as every other input in the pass.
                var discoverableDirectoryService = _discoverableDirectoryFactory(discoveredSourceItem, sourceItemCreator);
                discoverableDirectoryService.DiscoverDependencies(token);
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is HandledException)
            {
                // Cancellation and already-handled errors are rethrown unchanged; because this
                // clause comes first they never reach the IO filter below and are not logged a
                // second time.
                throw;
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                // IO failures are reported once as a user message carrying the exception text; any
                // other exception passes through this method without logging.
                _logger.LogUserMessageForException(
                    MessageMetadata.ErrorOccurredWhileDiscoveringDependencies,
                    Operation.Discover,
                    Duration.Stateful,
                    ex,
                    null,
                    new object[] { ex.Message },
                    null);

                // The wrapper keeps the original as its inner exception, and its text is a
                // build-breaking marker followed by the same metadata message.
                throw new HandledException($"Break build: {MessageMetadata.ErrorOccurredWhileDiscoveringDependencies.Message}", ex);
            }
        }

        private void MergeSourceItemsWithDiscoveryResults(IEnumerable<ISourceItem> inputItems, IEnumerable<ISourceItem> discoveryResults, DiscoveryMergeTrackingData mergeData)
        {
            // Zip pairs items by position, so discoveryResults holds one entry per input, in input
            // order; an input that gave no result keeps its place as null and is skipped here.
            var mergeItems = inputItems
                .Zip(discoveryResults, (x, y) => new MergeSourceItemPair(x, y))
                .Where(p => p.NewItem != null);
            foreach (var pair in mergeItems)
            {
                MergeSourceItems(pair.ExistingItem, pair.NewItem, mergeData);
            }
        }

        private void DiscoverDependencies(IEnumerable<ISourceItem> inputItems, CancellationToken token, out List<ISourceItem> discoveryResults)
        {
            discoveryResults = new List<ISourceItem>();

            // PreDiscovery runs before the session set is created and PostDiscovery after the last
            // input, so plugins see all inputs inside one bracketed pass.
            _pluginManager.PreDiscovery(token);

            // We need a dedicated set for this specific pass of discovery.
            // Otherwise, we can pollute stuff with items from other passes
            // of discovery and can have inconsistencies / bad results
            ISourceItemsSet discoverySession = _sourceItemsSetFactory();
            // Every input in the pass shares this creator and the session set behind it.
            ISourceItemCreator creator = _sourceItemCreatorFactory(discoverySession);
            foreach (var item in inputItems)
            {
                DiscoverDependencies(item.AbsolutePath, creator, token, out var result);
                // The result is added unconditionally, keeping the list aligned with inputItems
                // for the Zip in MergeSourceItemsWithDiscoveryResults.
                discoveryResults.Add(result);
            }
            _pluginManager.PostDiscovery(token);
        }

        private void AddSolutionSourceItemsToMergeDataKnownItems(ISolution solution, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var item in solution.SourceItems)
            {
                // Dictionary.Add throws on a duplicate key, so two solution items with the same
                // absolute path make this call fail before any discovery runs.
                mergeData.KnownItems.Add(item.AbsolutePath, item);
            }
        }

        private void MergeSourceItems(ISourceItem existingItem, ISourceItem newItem, DiscoveryMergeTrackingData mergeData)
        {
            // The guard stops recursion on cycles and on dependents shared by several parents; the
            // path is recorded before any recursion starts for exactly that reason.
            if (mergeData.MergedItems.Contains(existingItem.AbsolutePath))
            {
                return;
            }

            mergeData.MergedItems.Add(existingItem.AbsolutePath);

            // Properties are copied even when the new item is missing, and before the dependency
            // diff is taken.
            MergePropertiesFromNewItem(existingItem, newItem);

            // A missing new item leaves nothing to compare against, so every existing dependent is
            // dropped and nothing below is walked.
            if (newItem.IsMissing)
            {
                RemoveOldItems(existingItem, existingItem.DependentItems, mergeData);
                return;
            }

            // The three sets use item equality and are materialized before any mutation. Example:
            // existing dependents {A, B} and new dependents {B, C} give new {C}, old {A} and
            // matched {B}; Intersect yields the new-side B, whose existing twin MergeMatchingItems
            // then looks up.
            var newItems = newItem.DependentItems.Except(existingItem.DependentItems).ToArray();
            var oldItems = existingItem.DependentItems.Except(newItem.DependentItems).ToArray();
            var matchedItems = newItem.DependentItems.Intersect(existingItem.DependentItems).ToArray();

            // Each of these three steps may recurse back into MergeSourceItems for deeper
            // dependents.
            AddNewItems(existingItem, newItems, mergeData);
            RemoveOldItems(existingItem, oldItems, mergeData);
            MergeMatchingItems(existingItem, matchedItems, mergeData);
        }

        private static void MergePropertiesFromNewItem(ISourceItem existingItem, ISourceItem newItem)
        {
            // Flags are overwritten from the fresh item, but virtual status only moves one way: a
            // non-virtual new item never clears it on the existing one.
            existingItem.PluginWillStage = newItem.PluginWillStage;
            existingItem.IsProxyForParentDirectory = newItem.IsProxyForParentDirectory;

            if (newItem.IsVirtual)
            {
                existingItem.MakeVirtual();
            }

            // Both collections are replaced wholesale, so entries that the fresh item lacks
            // disappear from the existing one.
            ReplaceTransientDependencies(existingItem, newItem);
            ReplaceExcludedDependentFiles(existingItem, newItem);
        }

        private static void ReplaceTransientDependencies(ISourceItem destination, ISourceItem source)
        {
            destination.TransientDependencies.Clear();
            foreach (ITransientDependency newTransientDependency in source.TransientDependencies)
            {
                destination.TransientDependencies.Add(newTransientDependency);
            }
        }

        private static void ReplaceExcludedDependentFiles(ISourceItem destination, ISourceItem source)
        {
            destination.ExcludedDependentFiles.Clear();
            destination.ExcludedDependentFiles.UnionWith(source.ExcludedDependentFiles);
        }

        private void AddNewItems(ISourceItem currentItem, IEnumerable<ISourceItem> newItems, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var newDependentItem in newItems)
            {
                // Each added edge is recorded as found or missing for logging, and the link itself
                // is made in either case.
                if (!newDependentItem.IsMissing)
                {
                    mergeData.DiscoveryDependencyChanges.AddedDependencies.Add(new SourceItemDependency(parent: currentItem, child: newDependentItem));
                }
                else
                {
                    mergeData.DiscoveryDependencyChanges.MissingDependencies.Add(new SourceItemDependency(parent: currentItem, child: newDependentItem));
                }

                // A path already known, from the solution or adopted earlier in this call, links
                // the existing instance instead of the session copy and then merges the copy into
                // it.
                if (mergeData.KnownItems.ContainsKey(newDependentItem.AbsolutePath))
                {
                    ISourceItem existingItem = mergeData.KnownItems[newDependentItem.AbsolutePath];
                    currentItem.AddDependentItem(existingItem);
                    // Here we walk the current item's dependency to make sure it is consistent
                    MergeSourceItems(existingItem, newDependentItem, mergeData);
                }
                else
                {
                    // An unknown path adopts the session instance directly and registers it and
                    // its dependents recursively through MergeNewReference.
                    currentItem.AddDependentItem(newDependentItem);
                    MergeNewReference(currentItem, newDependentItem, mergeData);
                }
            }
        }

        private void RemoveOldItems(ISourceItem currentItem, IEnumerable<ISourceItem> oldItems, DiscoveryMergeTrackingData mergeData)
        {
            // The copy matters because at the missing-item call site oldItems is
            // currentItem.DependentItems itself, which removal may change during the loop.
            foreach (var oldDependentItem in oldItems.ToArray())
            {
                mergeData.DiscoveryDependencyChanges.RemovedDependencies.Add(new SourceItemDependency(parent: currentItem, child: oldDependentItem));
                currentItem.RemoveDependentItem(oldDependentItem);
            }
        }

        private void MergeMatchingItems(ISourceItem currentItem, IEnumerable<ISourceItem> matchingItems, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var matchingTempItemDependency in matchingItems)
            {
                // matchingItems holds the session-side instances from Intersect; this finds the
                // existing-side instance in currentItem's dependents by equality.
                ISourceItem matchedItem = currentItem.DependentItems.First(item => item.Equals(matchingTempItemDependency));
                matchedItem.Refresh();

                // A matched dependent that is not missing and not yet known is registered, and
                // disconnected distribution items are offered for reconnection to it.
                if (!matchedItem.IsMissing && !mergeData.KnownItems.ContainsKey(matchedItem.AbsolutePath))
                {
                    mergeData.KnownItems.Add(matchedItem.AbsolutePath, matchedItem);
                    ReconnectDistributionItems(mergeData, matchedItem);
                }
                // Here we walk the current item's dependency to make sure it is consistent
                MergeSourceItems(matchedItem, matchingTempItemDependency, mergeData);
            }
        }

        private void MergeNewReference(ISourceItem parent, ISourceItem newItem, DiscoveryMergeTrackingData mergeData)
        {
            // If we already know about the current item, set newItem as a dependency of the existing item
            if (mergeData.KnownItems.ContainsKey(newItem.AbsolutePath))
            {
                ISourceItem existingItem = mergeData.KnownItems[newItem.AbsolutePath];
                // The parent is relinked from the session copy to the known instance, and the
                // copy's data is then merged into that instance.
                parent.RemoveDependentItem(newItem);
                parent.AddDependentItem(existingItem);
                MergeSourceItems(existingItem, newItem, mergeData);
            }
            else
            {
                // The item is registered as both known and merged, so the session instance is kept
                // as it is and a later MergeSourceItems on this path returns at once; unlike the
                // matching branch, missing items are registered here too.
                mergeData.KnownItems.Add(newItem.AbsolutePath, newItem);
                mergeData.MergedItems.Add(newItem.AbsolutePath);
                ReconnectDistributionItems(mergeData, newItem);

                // The dependents are copied because the recursion may relink them, since the
                // known-path branch removes and adds dependents on its parent.
                foreach (var newDependentItem in newItem.DependentItems.ToArray())
                {
                    if (!newDependentItem.IsMissing)
                    {
                        mergeData.DiscoveryDependencyChanges.AddedDependencies.Add(new SourceItemDependency(parent: newItem, child: newDependentItem));
                    }
                    else
                    {
                        mergeData.DiscoveryDependencyChanges.MissingDependencies.Add(new SourceItemDependency(parent: newItem, child: newDependentItem));
                    }

                    MergeNewReference(newItem, newDependentItem, mergeData);
                }
            }
        }

        private void ReconnectDistributionItems(DiscoveryMergeTrackingData mergeData, ISourceItem newItem)
        {
            // The same item is passed as both arguments; whatever the builder returns is kept only
            // for the reconnection log.
            var reconnectedData = _builder.ReconnectMatchingDisconnectedItems(newItem, newItem);

            foreach (var data in reconnectedData)
            {
                mergeData.DiscoveryDependencyChanges.ReconnectedItems.Add(data);
            }
        }

        /// <summary>
        /// Pairs an input with its discovered counterpart; NewItem may be null, and such pairs are
        /// filtered out before merging.
        /// </summary>
        private struct MergeSourceItemPair
        {
            public ISourceItem ExistingItem { get; }
            public ISourceItem NewItem { get; }

            public MergeSourceItemPair(ISourceItem existingItem, ISourceItem newItem)
            {
                ExistingItem = existingItem;
                NewItem = newItem;
            }
        }

        /// <summary>
        /// Per-call merge state: MergedItems stops repeat merges by path, KnownItems maps each
        /// absolute path to the instance that links are made to, and the change lists feed the
        /// final log.
        /// </summary>
        private class DiscoveryMergeTrackingData
        {
            public HashSet<string> MergedItems { get; } = new HashSet<string>();

            public Dictionary<string, ISourceItem> KnownItems { get; } = new Dictionary<string, ISourceItem>();

            public DiscoveryMergeTrackingData(ILogger logger)
            {
                DiscoveryDependencyChanges = new DiscoveryDependencyChanges(logger);
            }

            public DiscoveryDependencyChanges DiscoveryDependencyChanges { get; }
        }

        /// <summary>
        /// Accumulates edges during the merge and writes them out in one batch, logging each list
        /// only when it is non-empty.
        /// </summary>
        private class DiscoveryDependencyChanges
        {
            private readonly ILogger _logger;

            public IList<SourceItemDependency> AddedDependencies { get; } = new List<SourceItemDependency>();

            public IList<SourceItemDependency> RemovedDependencies { get; } = new List<SourceItemDependency>();

            public IList<SourceItemDependency> MissingDependencies { get; } = new List<SourceItemDependency>();

            public IList<ReconnectionData> ReconnectedItems { get; } = new List<ReconnectionData>();

            public DiscoveryDependencyChanges(ILogger logger)
            {
                _logger = logger;
            }

            public void LogDiscoveryDependencyChanges()
            {
                // The lists are always logged in this fixed order: added, removed, missing,
                // reconnected.
                LogAddedDependencies();
                LogRemovedDependencies();
                LogMissingDependencies();
                LogReconnectedItems();
            }

            private void LogAddedDependencies()
            {
                if (!AddedDependencies.Any())
                {
                    return;
                }

                // A count of 1 gets the singular wording and any larger count the plural.
                var messageStart =
                    AddedDependencies.Count == 1
                        ? $"Discovery found {AddedDependencies.Count} new dependency."
                        : $"Discovery found {AddedDependencies.Count} new dependencies.";

                var logDetails = LogDetails.CreateTable(
                    new[] { "Parent", "New dependency" },
                    AddedDependencies.Select(x => new[] { x.Parent.AbsolutePath, x.Child.AbsolutePath }),
                    true);

                _logger.Info(messageStart, Operation.Discover, Duration.Transient, 0, null, logDetails);
            }

            private void LogRemovedDependencies()
            {
                if (!RemovedDependencies.Any())
                {
                    return;
                }

                var messageStart = $"Discovery discarded {RemovedDependencies.Count} dependencies that are no longer referenced.";

                var logDetails = LogDetails.CreateTable(
                    new[] { "Parent", "Old dependency" },
                    RemovedDependencies.Select(x => new[] { x.Parent.AbsolutePath, x.Child.AbsolutePath }),
                    true);

                // Removals go to the internal log only, unlike the other three lists.
                _logger.Internal(messageStart, logDetails);
            }

            private void LogMissingDependencies()
            {
                if (!MissingDependencies.Any())
                {
                    return;
                }

                // Missing children are listed by Name rather than by AbsolutePath.
                var logDetails = LogDetails.CreateTable(
                    new[] { "Parent", "Missing dependency" },
                    MissingDependencies.Select(x => new[] { x.Parent.AbsolutePath, x.Child.Name }),
                    true);

                // The count is the only argument passed to the message metadata.
                _logger.LogMessage(MessageMetadata.DiscoveryMissingDependencies, Operation.Discover, Duration.Transient, null, new object[] { MissingDependencies.Count }, logDetails);
            }

            private void LogReconnectedItems()
            {
                if (!ReconnectedItems.Any())
                {
                    return;
                }

                // Each line names the distribution item's destination relative path and the new
                // source item's absolute path.
                var logDetails = LogDetails.CreateList(
                    ReconnectedItems.Select(x => $"Reconnected {x.DistributionItem.DestinationRelativePath} to {x.NewItem.AbsolutePath}."),
                    true);

                _logger.Info(
                    $"Discovery automatically reconnected {ReconnectedItems.Count} distribution items.",
                    Operation.Discover,
                    Duration.Transient,
                    0,
                    null,
                    logDetails);
            }
        }

        /// <summary>
        /// One parent-to-child edge, recorded for the logs.
        /// </summary>
        private class SourceItemDependency
        {
            public ISourceItem Parent { get; }
            public ISourceItem Child { get; }

            public SourceItemDependency(ISourceItem parent, ISourceItem child)
            {
                Parent = parent;
                Child = child;
            }
        }
    }
}
