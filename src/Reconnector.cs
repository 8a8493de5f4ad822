/*
 * Moves disconnected distribution items onto new source items by matching relative positions.
 * ReconnectionData records one such move as an old item, a new item and a distribution item, with
 * value equality over all three. A Reconnector holds the root pair and walks the new item's
 * non-missing dependencies breadth first; a disconnected item whose source sits at the same
 * relative path from the old item as a dependent does from the new item is reconnected to that
 * dependent, and the search repeats with that pair as the new root. All moves, nested ones
 * included, come back in one flat list.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public struct ReconnectionData : IEquatable<ReconnectionData>
    {
        public ISourceItem OldItem { get; }
        public ISourceItem NewItem { get; }
        public IDistributionItem DistributionItem { get; }

        public ReconnectionData(ISourceItem oldItem, ISourceItem newItem, IDistributionItem distributionItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
            DistributionItem = distributionItem;
        }

        public override bool Equals(object obj)
        {
            return obj is ReconnectionData
                && Equals((ReconnectionData)obj);
        }

        public override int GetHashCode()
        {
            // Addition is order-independent and consistent with Equals, since equal members give
            // equal hashes; a null DistributionItem contributes 0.
            return OldItem.GetHashCode() + NewItem.GetHashCode() + (DistributionItem?.GetHashCode() ?? 0);
        }

        public static bool operator ==(ReconnectionData left, ReconnectionData right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ReconnectionData left, ReconnectionData right)
        {
            return !(left == right);
        }

        public bool Equals(ReconnectionData other)
        {
            // object.Equals treats two nulls as equal and otherwise calls the members' own Equals.
            return object.Equals(OldItem, other.OldItem) && object.Equals(NewItem, other.NewItem) && object.Equals(DistributionItem, other.DistributionItem);
        }
    }

    public class Reconnector : IReconnector
    {
        /// <summary>
        /// Builds a reconnector from an old and a new item, leaving the distribution item null.
        /// </summary>
        public delegate IReconnector Factory(ISourceItem oldItem, ISourceItem newItem);

        public Reconnector(
            ISourceItem oldItem,
            ISourceItem newItem,
            IDistributionItem distributionItem = null)
        {
            ReconnectionData = new ReconnectionData(oldItem, newItem, distributionItem);
        }

        public ReconnectionData ReconnectionData { get; }

        public IEnumerable<ReconnectionData> ReconnectDependencies(IEnumerable<IDistributionItem> disconnectedItems)
        {
            return ReconnectDependencies(ReconnectionData, disconnectedItems);
        }

        private static IEnumerable<ReconnectionData> ReconnectDependencies(
            ReconnectionData reconnectionData,
            IEnumerable<IDistributionItem> disconnectedItems)
        {
            // This is a private copy, so removals below never touch the caller's sequence, and the
            // shrinking copy is what the nested calls receive.
            var availableDistributionItems = disconnectedItems.ToList();
            var mappedSources = availableDistributionItems
                .Select(disconnectedItem => (item: disconnectedItem, pathToOldItem: reconnectionData.OldItem.GetRelativePathTo(disconnectedItem.SourceItem)))
                .ToArray();

            var reconnections = new List<ReconnectionData>();
            // A dependent that matches nothing, such as a folder, is searched in turn for
            // dependents, still compared relative to the same old and new items.
            var newDependentItems = new Queue<ISourceItem>(reconnectionData.NewItem.NonMissingDependencies);
            var visitedItems = new HashSet<ISourceItem>();
            while (newDependentItems.Count > 0)
            {
                var newDependentItem = newDependentItems.Dequeue();
                // Dependents reached a second time, including through cycles, are skipped.
                if (!visitedItems.Add(newDependentItem))
                {
                    continue;
                }

                var newDependentItemPathToParent = reconnectionData.NewItem.GetRelativePathTo(newDependentItem);
                // mappedSources is built once, so an item reconnected here or in a deeper call is
                // left out by its connection.
                var matchingDisconnectedItems = mappedSources
                    .Where(x => !x.item.Connected && x.pathToOldItem == newDependentItemPathToParent)
                    .Select(x => x.item)
                    .ToArray();
                if (matchingDisconnectedItems.Length == 0)
                {
                    foreach (var dependentItem in newDependentItem.NonMissingDependencies)
                    {
                        newDependentItems.Enqueue(dependentItem);
                    }
                }
                // The dependents of a matched item are not queued here; the nested call searches
                // them relative to the new pair.
                foreach (var distributionItem in matchingDisconnectedItems)
                {
                    var oldDependentItem = distributionItem.SourceItem;
                    distributionItem.Reconnect(newDependentItem);
                    // The item is removed so that the nested call and all later ones no longer see
                    // it.
                    availableDistributionItems.Remove(distributionItem);

                    var reconnectedData = new ReconnectionData(oldDependentItem, newDependentItem, distributionItem);
                    reconnections.Add(reconnectedData);
                    reconnections.AddRange(ReconnectDependencies(reconnectedData, availableDistributionItems));
                }
            }
            return reconnections;
        }
    }
}
