using System.Collections.Generic;
using System.Collections.Specialized;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Source items keyed by absolute path, with reference counts used to drop items that nothing
    /// references.
    /// </summary>
    public interface ISourceItemsSet : INotifyCollectionChanged, IEnumerable<ISourceItem>
    {
        bool Contains(string sourceItemAbsolutePath);

        ISourceItem GetItem(string sourceItemAbsolutePath);

        /// <summary>
        /// Adds a reference to the item, which counts toward keeping it in the set.
        /// </summary>
        void AddItemReference(ISourceItem sourceItem);

        /// <summary>
        /// Recalculates the reference counts of all items contained in the source items set and returns all items whose reference count is non-zero after the operation.
        /// </summary>
        /// <param name="rootItems">This enumerable must include all items referenced by an item that is not provided in this list of root items.</param>
        IEnumerable<ISourceItem> RecalculateReferenceCountsIncludingNewItems(IEnumerable<ISourceItem> rootItems, IEnumerable<ISourceItem> knownItems);

        /// <summary>
        /// Items whose recalculated count is zero are removed. The remaining items are returned.
        /// </summary>
        IEnumerable<ISourceItem> RecalculateReferenceCountsAndClearUnreferencedItems(IEnumerable<ISourceItem> rootItems);

        ISourceItem this[string sourceItemAbsolutePath] { get; }

        uint GetReferenceCount(ISourceItem sourceItem);
    }
}
