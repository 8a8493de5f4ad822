using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// An implementation of <see cref="ISourceItemsSet"/>, where the set algebra is defined 
    /// by the reference count of each source item in the set.
    /// </summary>
    public class SourceItemsSet :
        ISourceItemsSet,
        INotifyCollectionChanged
    {
        #region Types

        /// <summary>Event args used for notifying collection changes.</summary>
        internal static class EventArgsCache
        {
            /// <summary>Reset CollectionChanged event args.</summary>
            internal static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged =
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        }

        #endregion Types

        #region Fields

        /// <summary>
        /// Keys are absolute paths compared ordinal and case-insensitive, so paths that differ only
        /// in case share one entry. Values are structs, so every count change must be written back
        /// into the dictionary.
        /// </summary>
        private readonly IDictionary<string, SourceItemReference> _sourceItems =
            new Dictionary<string, SourceItemReference>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Greater than zero only while CollectionChanged handlers are running; CheckReentrancy
        /// reads it to detect a change made from inside a handler.
        /// </summary>
        private int _blockReentrancyCount;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the <see cref="ISourceItem"/> with the specified absolute path.
        /// </summary>
        /// <value>The <see cref="ISourceItem"/>.</value>
        /// <param name="sourceItemAbsolutePath">The source item source path.</param>
        /// <returns>The <see cref="ISourceItem"/>.</returns>
        public ISourceItem this[string sourceItemAbsolutePath]
        {
            // The dictionary indexer throws KeyNotFoundException for an absent path; use Contains
            // first when absence is possible.
            get { return _sourceItems[sourceItemAbsolutePath].SourceItem; }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>Occurs when a collection changes.</summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Determines if the set contains the specified source item absolute path.
        /// </summary>
        /// <param name="sourceItemAbsolutePath">The source item absolute path.</param>
        /// <returns>A value indicating whether the set contains the item.</returns>
        public bool Contains(string sourceItemAbsolutePath)
        {
            return _sourceItems.ContainsKey(sourceItemAbsolutePath);
        }

        /// <summary>
        /// Gets the item from the set with the specified absolute path
        /// </summary>
        /// <param name="sourceItemAbsolutePath">The source item absolute path.</param>
        /// <returns>The source item.</returns>
        public ISourceItem GetItem(string sourceItemAbsolutePath)
        {
            return _sourceItems[sourceItemAbsolutePath].SourceItem;
        }

        /// <summary>
        /// Adds the source item to the set with a reference count of 1. If the item is already
        /// in the set, the reference count for that item is incremented.
        /// </summary>
        /// <param name="sourceItem">The source item.</param>
        public void AddItemReference(ISourceItem sourceItem)
        {
            // Only discoverable items are tracked. This method throws for the others, while the
            // recalculation methods silently skip them.
            if (!sourceItem.IsDiscoverable)
            {
                throw new ArgumentException(
                    "Un-discoverable items can only exist at the root level.\n" +
                    "SourceItemSet must not reference un-discoverable items to prevent it\n" +
                    "from confusing it with its discoverable counterpart which can exist in any level\n");
            }
            // An existing entry only has its count raised and no CollectionChanged event fires;
            // only the first reference raises Add.
            if (Contains(sourceItem.AbsolutePath))
            {
                IncrementReferenceCount(sourceItem);
            }
            else
            {
                AddItem(sourceItem);
            }
        }

        /// <summary>
        /// Gets the item's reference count from the set.
        /// </summary>
        /// <param name="sourceItem">The source item.</param>
        /// <returns>The reference count.</returns>
        public uint GetReferenceCount(ISourceItem sourceItem)
        {
            // An absent item reports 0 instead of throwing, so callers can't tell "never added"
            // from "unreferenced".
            if (!_sourceItems.ContainsKey(sourceItem.AbsolutePath))
            {
                return 0;
            }
            return _sourceItems[sourceItem.AbsolutePath].ReferenceCount;
        }

        /// <summary>
        /// Clears all items from the set.
        /// </summary>
        public void Clear()
        {
            // A single Reset is raised instead of one Remove per item.
            CheckReentrancy();
            _sourceItems.Clear();
            OnCollectionChanged(EventArgsCache.ResetCollectionChanged);
        }

        /// <summary>
        /// Recalculates the reference counts for all items in the set. Items in <paramref name="knownItems"/> that are not
        /// in the set when this method is called will be added to the set.
        /// </summary>
        /// <param name="rootItems">The root items.</param>
        /// <param name="knownItems">The known items.</param>
        /// <returns>The source items that have a reference count of 0 after the recalculation.</returns>
        public IEnumerable<ISourceItem> RecalculateReferenceCountsIncludingNewItems(
            IEnumerable<ISourceItem> rootItems,
            IEnumerable<ISourceItem> knownItems)
        {
            // New known items enter with a count of 1 and raise Add. The recalculation below
            // resets that count, so a known item not reachable from rootItems is removed again in
            // the same call and appears in the result.
            foreach (var sourceItem in knownItems.Where(x => x.IsDiscoverable))
            {
                if (!_sourceItems.ContainsKey(sourceItem.AbsolutePath))
                {
                    AddItem(sourceItem);
                }
            }
            return RecalculateReferenceCountsAndClearUnreferencedItems(rootItems);
        }

        /// <summary>
        /// Recalculates the reference counts for all items in the set from the root items and their dependent items,
        /// and removes the items that are no longer referenced.
        /// </summary>
        /// <param name="rootItems">The root items.</param>
        /// <returns>The source items that have a reference count of 0 after the recalculation.</returns>
        public IEnumerable<ISourceItem> RecalculateReferenceCountsAndClearUnreferencedItems(IEnumerable<ISourceItem> rootItems)
        {
            // Counts are zeroed first so each final count comes only from this traversal. Every
            // reachable, non-missing item must already be in the set, or IncrementReferenceCount
            // throws KeyNotFoundException.
            ZeroAllReferenceCounts();
            var treeNodes = rootItems
                .Where(x => x.IsDiscoverable)
                .Select(x => new SourceItemReferencePair(null, x))
                .Where(x => !x.Current.IsMissing)
                .GetUniqueTreeNodes(GetDependentReferences);
            
            foreach (var sourceItemReferencePair in treeNodes)
            {
                // Each node yielded by the traversal adds one to its item's count. Missing roots
                // and missing dependents are never yielded, so they stay at 0 and are removed.
                IncrementReferenceCount(sourceItemReferencePair.Current);
            }
            return ClearUnreferencedItems();
        }

        #endregion Methods

        #region IEnumerable<ISourceItem> Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<ISourceItem> GetEnumerator()
        {
            // Order follows the dictionary, not the order in which items were added.
            return _sourceItems.Values.Select(v => v.SourceItem).GetEnumerator();
        }

        #endregion IEnumerable<ISourceItem> Members

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

        #region Static Methods

        /// <summary>
        /// The parent is recorded as the item whose DependentItems produced the pair. A missing
        /// dependent is dropped along with everything reachable only through it.
        /// </summary>
        private static IEnumerable<SourceItemReferencePair> GetDependentReferences(SourceItemReferencePair pair)
        {
            return pair.Current.DependentItems
               .Where(dependentItem => !dependentItem.IsMissing)
               .Select(item => new SourceItemReferencePair(pair.Current, item));
        }

        #endregion Static Methods

        #region Instance Methods
        private void ZeroAllReferenceCounts()
        {
            // ToArray takes a snapshot, because writing to an entry while enumerating the
            // dictionary invalidates the enumerator.
            foreach (var sourceItemReference in _sourceItems.ToArray())
            {
                var reference = sourceItemReference.Value;
                // The value is a struct copy; it has no effect until it is stored back on the next
                // line.
                reference.ReferenceCount = 0;
                _sourceItems[sourceItemReference.Key] = reference;
            }
        }

        private IEnumerable<ISourceItem> ClearUnreferencedItems()
        {
            // The snapshot lets entries be removed while iterating, and it keeps the removed items
            // available for the returned sequence.
            var itemsToRemove = _sourceItems.Where(reference => reference.Value.ReferenceCount == 0).ToArray();
            foreach (var item in itemsToRemove)
            {
                // Each removal raises its own Remove event, so a handler sees one notification per
                // item.
                RemoveItem(item.Value.SourceItem);
            }
            return itemsToRemove.Select(x => x.Value.SourceItem);
        }

        private void IncrementReferenceCount(ISourceItem sourceItem)
        {
            var reference = _sourceItems[sourceItem.AbsolutePath];
            ++reference.ReferenceCount;
            // Without this write-back the increment would only change a local copy.
            _sourceItems[sourceItem.AbsolutePath] = reference;
        }

        private void AddItem(ISourceItem sourceItem)
        {
            // The reentrancy check comes before the mutation, so a rejected change leaves the
            // dictionary untouched. Dictionary.Add throws if the path (ignoring case) is already
            // present, so callers check first.
            CheckReentrancy();
            _sourceItems.Add(sourceItem.AbsolutePath, new SourceItemReference(sourceItem));
            OnCollectionChanged(NotifyCollectionChangedAction.Add, sourceItem);
        }

        private void RemoveItem(ISourceItem itemToRemove)
        {
            CheckReentrancy();
            _sourceItems.Remove(itemToRemove.AbsolutePath);
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, itemToRemove);
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item));
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The handler is copied locally so an unsubscribe between the null test and the call
            // can't turn it null.
            var eventHandler = CollectionChanged;
            if (eventHandler == null)
            {
                return;
            }

            // The finally block restores the counter even if a handler throws; otherwise every
            // later change would be treated as reentrant.
            ++_blockReentrancyCount;
            try
            {
                eventHandler(this, e);
            }
            finally
            {
                --_blockReentrancyCount;
            }
        }

        private void CheckReentrancy()
        {
            // Outside a notification, changes are always allowed.
            if (_blockReentrancyCount <= 0)
            {
                return;
            }

            /* From Observable Collection:
             * 
             * Only allow reentrant attempts if the subscriber is the sole subscriber.
             * This allows us to catch bugs that result in corrupted state when multiple subscribers
             * get concurrent notification of a collection change, but has minimal impact on 
             * scenarios where a handler causes another change, and that change is then 
             * notified to all subscribers.
             */
            if (CollectionChanged?.GetInvocationList().Length > 1)
            {
                throw new InvalidOperationException("There are additional attempts to change hash set during a CollectionChanged event.");
            }
        }

        #endregion Instance Methods

        #region Classes

        /// <summary>
        /// An object that tracks how many times a source item is being referenced.
        /// </summary>
        private struct SourceItemReference
        {
            #region Constructors

            public SourceItemReference(ISourceItem sourceItem)
            {
                SourceItem = sourceItem;
                // Starts at 1 because an entry is created by its first reference.
                ReferenceCount = 1;
            }

            #endregion Constructors

            #region Properties

            /// <summary>
            /// Gets the source item.
            /// </summary>
            /// <value>The source item.</value>
            public ISourceItem SourceItem { get; }

            /// <summary>
            /// Gets or sets the number of times this item is referenced.
            /// </summary>
            /// <value>The reference count.</value>
            public uint ReferenceCount { get; set; }

            #endregion Properties

            #region Methods

            /// <summary>
            /// For example, a count of 2 on an item named a.txt gives "(2) a.txt".
            /// </summary>
            public override string ToString()
            {
                return string.Format("({0}) {1}", ReferenceCount, SourceItem.Name);
            }

            #endregion Methods
        }

        #endregion Classes
    }
}
