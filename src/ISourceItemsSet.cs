using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A container of sourceItems that uses reference counting.
    /// This container can be shared between multiple solutions.
    /// </summary>
    public interface ISourceItemsSet : INotifyCollectionChanged, IEnumerable<ISourceItem>
    {
        /// <summary>
        /// Checks if the given absolute path is pointing to an item in the container
        /// </summary>
        /// <param name="sourceItemAbsolutePath">Path to search for in the container.</param>
        /// <returns>True if the item is found; false otherwise</returns>
        bool Contains(string sourceItemAbsolutePath);

        /// <summary>
        /// Returns the item referenced by the passed in key
        /// </summary>
        /// <param name="sourceItemAbsolutePath">The Absolute Path of the item requested.</param>
        /// <returns>The ISourceItem,if the key is not found it returns null.</returns>
        ISourceItem GetItem(string sourceItemAbsolutePath);

        /// <summary>
        /// Add a reference to an existing item
        /// </summary>
        /// <param name="sourceItem">Item to be referenced already in the container</param>
        void AddItemReference(ISourceItem sourceItem);
        
        /// <summary>
        /// Returns the reference count of a given source item in this container
        /// </summary>
        /// <param name="sourceItem">Source item to retrieve the count from</param>
        /// <returns>Reference count</returns>
        uint GetReferenceCount(ISourceItem sourceItem);

        /// <summary>
        /// Starting with only the root leaf of a source item, this will iterate through
        /// all dependents recalculating reference counts based on the stored set.
        /// </summary>
        /// <param name="rootItems">The rootItems to search through for reference counts.</param>
        /// <param name="knownItems">The knownItems to search through.</param>
        /// <returns>A IEnumerable of ISourceItems, the caller is responsible for cleaning up after these items.</returns>
        IEnumerable<ISourceItem> RecalculateReferenceCountsIncludingNewItems(IEnumerable<ISourceItem> rootItems, IEnumerable<ISourceItem> knownItems);

        /// <summary>
        /// Starting with only the root leaf of a source item, this will iterate through
        /// all dependents recalculating reference counts based on the stored set.
        /// Along this task, any unreferenced sourceItems will be removed.
        /// </summary>
        /// <param name="rootItems">The root items to search for reference counts.</param>
        /// <returns>When finished a list of items that need to be cleaned up after, meaning processed deps for instance.</returns>
        IEnumerable<ISourceItem> RecalculateReferenceCountsAndClearUnreferencedItems(IEnumerable<ISourceItem> rootItems);

        /// <summary>
        /// Indexer into this container to get a specific source item
        /// </summary>
        /// <param name="sourceItemAbsolutePath">Path to retreive ISourceItem</param>
        /// <returns></returns>
        ISourceItem this[string sourceItemAbsolutePath] { get; }        
    }
}
