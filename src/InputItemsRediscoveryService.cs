/*
 * Re-runs dependency discovery for a set of input items and merges the results into the current
 * solution's graph of source items. DiscoverInputItems first seeds a tracking object with the
 * solution's items, keyed by absolute path. It then runs each input through the plugins and passes
 * the results through the exclusion service. Next it walks each existing/new pair recursively,
 * adding, removing and refreshing dependent items. Paths that have already been merged are
 * skipped, and newly found items whose path is already known are replaced by the known instance,
 * so each path maps to one shared item. Finally, reference counts are recalculated and the
 * accumulated changes are logged.
 */
using NationalInstruments.PackageBuilder.Engine.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageManagement.Core;

// ReSharper disable PossibleMultipleEnumeration

namespace NationalInstruments.PackageBuilder.Engine
{
    public class InputItemsRediscoveryService : IInputItemsRediscoveryService
    {
        private readonly ISolutionProvider solutionProvider;
        /// <summary>
        /// Called once per discovery run, so each run gets a fresh item set; the creator factory
        /// binds a creator to that set.
        /// </summary>
        private readonly Func<ISourceItemsSet> sourceItemsSetFactory;
        private readonly Func<ISourceItemsSet, ISourceItemCreator> sourceItemCreatorFactory;
        private readonly IPluginService pluginService;
        private readonly ILogger logger;
        private readonly IBuilder builder;
        private readonly IDiscoveryExclusion discoveryExclusion;

        public InputItemsRediscoveryService(
            ISolutionProvider solutionProvider,
            Func<ISourceItemsSet> sourceItemsSetFactory,
            Func<ISourceItemsSet, ISourceItemCreator> sourceItemCreatorFactory,
            IBuilder builder,
            IPluginService pluginService,
            IDiscoveryExclusion discoveryExclusion,
            ILogger logger)
        {
            this.solutionProvider = solutionProvider;
            this.sourceItemsSetFactory = sourceItemsSetFactory;
            this.sourceItemCreatorFactory = sourceItemCreatorFactory;
            this.pluginService = pluginService;
            this.discoveryExclusion = discoveryExclusion;
            this.logger = logger;
            this.builder = builder;
        }

        /// <summary>
        /// Returns false if any plugin reported a failure, but the merge still runs on whatever
        /// results were produced. sourceItemsRemoved receives the items that the reference-count
        /// recalculation drops.
        /// </summary>
        public bool DiscoverInputItems(IEnumerable<ISourceItem> inputItems, CancellationToken token, out IEnumerable<ISourceItem> sourceItemsRemoved)
        {
            var solution = solutionProvider.Solution;
            // The tracking data is created per call, so the known-item and merged-path state never
            // carries over between runs.
            var mergeData = new DiscoveryMergeTrackingData(logger);
            // Known items must be seeded before merging, so that discovered paths which already
            // exist resolve to the solution's instances instead of duplicates.
            AddSolutionSourceItemsToMergeDataKnownItems(solution, mergeData);
            var allPluginSucceeded = DiscoverDependenciesFromPlugins(inputItems, token, out var discoveryResults);
            // Exclusion runs on the results list before merging, so its effect on the results is
            // what gets merged.
            discoveryExclusion.Exclude(discoveryResults, token);
            MergeSourceItemsWithDiscoveryResults(inputItems, discoveryResults, mergeData);
            // Only non-missing inputs act as roots, together with every known item, including
            // items registered during this run.
            sourceItemsRemoved = solution.SourceItemsSet.RecalculateReferenceCountsIncludingNewItems(
                solution.InputSourceItems.Where(item => !item.IsMissing),
                mergeData.KnownItems.Values);
            // Logging happens after all merging, so each category is reported once with its total
            // count.
            mergeData.DiscoveryDependencyChanges.LogDiscoveryDependencyChanges();
            return allPluginSucceeded;
        }

        private void MergeSourceItemsWithDiscoveryResults(IEnumerable<ISourceItem> inputItems, IEnumerable<ISourceItem> discoveryResults, DiscoveryMergeTrackingData mergeData)
        {
            // Zip pairs inputs and results by position, which relies on the plugin step adding
            // exactly one result per input, including nulls. Pairs with a null result are dropped,
            // so that input keeps its current dependencies. For example, inputs [A, B] with
            // results [A', null] merge only A.
            var matching = inputItems.Zip(discoveryResults, (x, y) => new MergeSourceItemPair(x, y)).Where(p => p.NewItem != null);
            foreach (var pair in matching)
            {
                MergeSourceItems(pair.ExistingItem, pair.NewItem, mergeData);
            }
        }

        /// <summary>
        /// Runs every input item through the plugins using one item set and creator, bracketed by
        /// PreDiscovery and PostDiscovery. A null result keeps its input's place in the list.
        /// </summary>
        private bool DiscoverDependenciesFromPlugins(IEnumerable<ISourceItem> inputItems, CancellationToken token, out List<ISourceItem> discoveryResults)
        {
            // The &= means a single failed plugin call makes the result false, while the loop
            // still processes the remaining inputs.
            var allPluginSucceeded = true;
            discoveryResults = new List<ISourceItem>();
            pluginService.PreDiscovery(token);
            // One item set and one creator are shared by all inputs in the run.
            var itemSet = sourceItemsSetFactory();
            var creator = sourceItemCreatorFactory(itemSet);
            foreach (var inputItem in inputItems)
            {
                // The result is appended even when the plugin reports failure, which keeps the
                // positional match used by Zip.
                allPluginSucceeded &= pluginService.DiscoverDependencies(inputItem.AbsolutePath, creator, token, out var discoveryResult);
                discoveryResults.Add(discoveryResult);
            }
            pluginService.PostDiscovery(token);
            return allPluginSucceeded;
        }

        private void AddSolutionSourceItemsToMergeDataKnownItems(ISolution solution, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var item in solution.SourceItems)
            {
                // Dictionary.Add throws if two solution items share an absolute path, so the paths
                // must be unique.
                mergeData.KnownItems.Add(item.AbsolutePath, item);
            }
        }

        private void MergeSourceItems(ISourceItem existingItem, ISourceItem newItem, DiscoveryMergeTrackingData mergeData)
        {
            // Each path is merged at most once per run. This also stops the recursion from looping
            // when dependencies refer back to an item already being merged.
            if (mergeData.MergedItems.Contains(existingItem.AbsolutePath))
            {
                return;
            }

            // The path is marked before recursing, so re-entry through a cycle returns at the
            // check above.
            mergeData.MergedItems.Add(existingItem.AbsolutePath);

            // Transient dependencies and excluded files are replaced wholesale by the new item's
            // sets, not combined with the old ones.
            ReplaceTransientDependencies(existingItem, newItem);
            ReplaceExcludedDependentFiles(existingItem, newItem);

            // The three sets use item equality. Example: existing {X, Y} and new {Y, Z} give new
            // [Z], old [X] and matching [Y]. Intersect yields the instances from the new item's
            // side.
            var newDependencyItems = newItem.DependentItems.Except(existingItem.DependentItems).ToArray();
            var oldDependencyItems = existingItem.DependentItems.Except(newItem.DependentItems).ToArray();
            var matchingDependencyItems = newItem.DependentItems.Intersect(existingItem.DependentItems).ToArray();

            // New dependencies are attached first, then stale ones are detached, then the shared
            // ones are merged recursively.
            AddNewItems(existingItem, newDependencyItems, mergeData);
            RemoveOldItems(existingItem, oldDependencyItems, mergeData);
            MergeMatchingItems(existingItem, matchingDependencyItems, mergeData);
        }

        private void ReplaceTransientDependencies(ISourceItem destination, ISourceItem source)
        {
            destination.TransientDependencies.Clear();

            foreach (var sourceDependency in source.TransientDependencies)
            {
                destination.TransientDependencies.Add(sourceDependency);
            }
        }

        private void ReplaceExcludedDependentFiles(ISourceItem destination, ISourceItem source)
        {
            destination.ExcludedDependentFiles.Clear();
            destination.ExcludedDependentFiles.UnionWith(source.ExcludedDependentFiles);
        }

        private void AddNewItems(ISourceItem currentItem, IEnumerable<ISourceItem> newItems, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var item in newItems)
            {
                // Missing dependencies are recorded separately from added ones, but both are still
                // attached below.
                if (item.IsMissing)
                {
                    mergeData.DiscoveryDependencyChanges.MissingDependencies.Add(new SourceItemDependency(currentItem, item));
                }
                else
                {
                    mergeData.DiscoveryDependencyChanges.AddedDependencies.Add(new SourceItemDependency(currentItem, item));
                }
                
                // When the path is already known, the known instance is attached in place of the
                // discovered one, and the discovered data is merged into it.
                if (mergeData.KnownItems.ContainsKey(item.AbsolutePath))
                {
                    var existingItem = mergeData.KnownItems[item.AbsolutePath];
                    currentItem.AddDependentItem(existingItem);
                    MergeSourceItems(existingItem, item, mergeData);
                }
                else
                {
                    // For an unknown path, the discovered instance itself is adopted, and its
                    // whole subtree is registered.
                    currentItem.AddDependentItem(item);
                    MergeNewReference(currentItem, item, mergeData);
                }
            }
        }

        private void RemoveOldItems(ISourceItem currentItem, IEnumerable<ISourceItem> oldItems, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var item in oldItems.ToArray())
            {
                // Each detached dependency is logged as removed and is not merged any further.
                mergeData.DiscoveryDependencyChanges.RemovedDependencies.Add(new SourceItemDependency(currentItem, item));
                currentItem.RemoveDependentItem(item);
            }
        }

        private void MergeMatchingItems(ISourceItem currentItem, IEnumerable<ISourceItem> matchingItems, DiscoveryMergeTrackingData mergeData)
        {
            foreach (var matchingTempItemDependency in matchingItems)
            {
                // Matching holds the new-side instances, so the equal instance already in
                // currentItem's dependents is looked up to be the one that is updated.
                var item = currentItem.DependentItems.First(i => i.Equals(matchingTempItemDependency));
                // Refresh runs before IsMissing is read, so the check below uses the refreshed
                // state. Missing items are never registered as known.
                item.Refresh();
                if (!item.IsMissing && !mergeData.KnownItems.ContainsKey(item.AbsolutePath))
                {
                    mergeData.KnownItems.Add(item.AbsolutePath, item);
                    ReconnectDistributionItems(mergeData, item);
                }
                // Recurses with the existing instance as the target and the discovered instance as
                // the source of the new data.
                MergeSourceItems(item, matchingTempItemDependency, mergeData);
            }
        }

        private void MergeNewReference(ISourceItem parent, ISourceItem newItem, DiscoveryMergeTrackingData mergeData)
        {
            // A path can become known during recursion, so the just-attached discovered instance
            // is swapped for the known one.
            if (mergeData.KnownItems.ContainsKey(newItem.AbsolutePath))
            {
                var existingItem = mergeData.KnownItems[newItem.AbsolutePath];
                parent.RemoveDependentItem(newItem);
                parent.AddDependentItem(existingItem);
                MergeSourceItems(existingItem, newItem, mergeData);
            }
            else
            {
                // The path is registered and marked as merged together, because the new item's
                // dependents come straight from discovery and need no diff.
                mergeData.KnownItems.Add(newItem.AbsolutePath, newItem);
                mergeData.MergedItems.Add(newItem.AbsolutePath);
                ReconnectDistributionItems(mergeData, newItem);
                // Iterates over a copy because the recursive calls below can remove and add
                // dependents of newItem.
                foreach (var item in newItem.DependentItems.ToArray())
                {
                    if (item.IsMissing)
                    {
                        mergeData.DiscoveryDependencyChanges.MissingDependencies.Add(new SourceItemDependency(newItem, item));
                    }
                    else
                    {
                        mergeData.DiscoveryDependencyChanges.AddedDependencies.Add(new SourceItemDependency(newItem, item));
                    }
                    // Recurses so that every nested dependency is logged as added or missing, and
                    // is either registered or swapped for a known instance.
                    MergeNewReference(newItem, item, mergeData);
                }
            }
        }
        private void ReconnectDistributionItems(DiscoveryMergeTrackingData mergeData, ISourceItem newItem)
        {
            // Each distribution item that the builder reconnects to this item is recorded for the
            // reconnection log.
            foreach (var reconnected in this.builder.ReconnectMatchingDisconnectedItems(newItem, newItem))
            {
                mergeData.DiscoveryDependencyChanges.ReconnectedItems.Add(reconnected);
            }
        }

        // Represents a pair of source items (existing and new) that are being merged together.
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

        // The data being tracked as part of a dependency discovery + merge operation, to prevent duplication of work
        private class DiscoveryMergeTrackingData
        {
            /// <summary>
            /// Absolute paths whose dependencies have already been merged in this run.
            /// </summary>
            public HashSet<string> MergedItems { get; } = new HashSet<string>();
            /// <summary>
            /// One instance per absolute path, seeded from the solution and extended as new or
            /// refreshed items are registered.
            /// </summary>
            public Dictionary<string, ISourceItem> KnownItems { get; } = new Dictionary<string, ISourceItem>();

            public DiscoveryMergeTrackingData(ILogger logger)
            {
                DiscoveryDependencyChanges = new DiscoveryDependencyChanges(logger);
            }

            // Used for tracking changes to source item reference counts that happen during discovery
            public DiscoveryDependencyChanges DiscoveryDependencyChanges { get; }
        }

        /// <summary>
        /// Collects the parent/child changes found during a run, and logs each non-empty category.
        /// </summary>
        private class DiscoveryDependencyChanges
        {
            private readonly ILogger logger;
            public IList<SourceItemDependency> AddedDependencies { get; } = new List<SourceItemDependency>();
            public IList<SourceItemDependency> RemovedDependencies { get; } = new List<SourceItemDependency>();
            public IList<SourceItemDependency> MissingDependencies { get; } = new List<SourceItemDependency>();
            public IList<ReconnectionData> ReconnectedItems { get; } = new List<ReconnectionData>();

            public DiscoveryDependencyChanges(ILogger logger)
            {
                this.logger = logger;
            }

            public void LogDiscoveryDependencyChanges()
            {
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

                // Chooses singular or plural wording; for example, a count of 1 gives "1 new
                // dependency" and a count of 3 gives "3 new dependencies".
                var message = AddedDependencies.Count == 1
                    ? $"Discovery found {AddedDependencies.Count} new dependency."
                    : $"Discovery found {AddedDependencies.Count} new dependencies.";

                var logDetails = LogDetails.CreateTable(
                    columnHeaders: new[]
                    {
                        "Parent", "New dependency"
                    },
                    rows: AddedDependencies.Select(x => new[] { x.Parent.AbsolutePath, x.Child.AbsolutePath }));

                logger.Info(message, Operation.Discover, Duration.Transient, logDetails: logDetails);
            }

            private void LogRemovedDependencies()
            {
                if (!RemovedDependencies.Any())
                {
                    return;
                }

                var message = $"Discovery discarded {RemovedDependencies.Count} dependencies that are no longer referenced.";

                var logDetails = LogDetails.CreateTable(
                    columnHeaders: new[]
                    {
                        "Parent",
                        "Old dependency"
                    },
                    rows: RemovedDependencies.Select(x => new[] { x.Parent.AbsolutePath, x.Child.AbsolutePath }));

                // Removals are written only to the internal log, unlike added and missing
                // dependencies.
                logger.Internal(message, logDetails);
            }

            private void LogMissingDependencies()
            {
                if (!MissingDependencies.Any())
                {
                    return;
                }

                var message = $"Discovery could not find {MissingDependencies.Count} dependencies.";

                // Rows for missing dependencies show the child's Name rather than its absolute
                // path.
                var logDetails = LogDetails.CreateTable(
                    columnHeaders: new[]
                    {
                        "Parent",
                        "Missing dependency"
                    },
                    rows: MissingDependencies.Select(x => new[] { x.Parent.AbsolutePath, x.Child.Name }));

                logger.Warn(message, Operation.Discover, Duration.Transient, logDetails: logDetails);
            }

            private void LogReconnectedItems()
            {
                if (!ReconnectedItems.Any()) { return; }

                var reconnectedItemRows = ReconnectedItems
                    .Select(x => $"Reconnected {x.DistributionItem.DestinationRelativePath} to {x.NewItem.AbsolutePath}.");

                var logDetails = LogDetails.CreateList(reconnectedItemRows);

                logger.Info(
                    $"Discovery automatically reconnected {ReconnectedItems.Count()} distribution items.",
                    Operation.Discover,
                    Duration.Transient,
                    logDetails: logDetails);
            }
        }

        /// <summary>
        /// A parent/child edge used only to build the log rows.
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
