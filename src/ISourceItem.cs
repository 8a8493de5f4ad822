using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An object representing a file that exists in a physical location.
    /// This object is responsible for maintaining the view model of a file row <see cref="IDistributionItem"/> in a tree view or data grid.
    /// </summary>
    public interface ISourceItem : IModelBase, ITransientDependenciesContainer
    {
        /// <summary>
        /// The path of the file relative to the input/discoverable list that it was discovered from.
        /// </summary>
        string RelativePath { get; set; }

        /// <summary>
        /// A case-sensitive full path of the file on the machine.
        /// </summary>
        string AbsolutePath { get; }

        /// <summary>
        /// A flag to determine if the item is a directory or a file
        /// </summary>
        bool IsDirectory { get; }

        /// <summary>
        /// A flag to determine if the item is programmatically discoverable by a plug-in.
        /// </summary>
        bool IsDiscoverable { get; }

        /// <summary>
        /// A flag to determine if the item was generated at runtime.
        /// </summary>
        bool IsVirtual { get; }

        /// <summary>
        /// A flag to determine if the plug-in will stage this file.
        /// </summary>
        bool PluginWillStage { get; set; }

        /// <summary>
        /// All of the files that source from this item.
        /// </summary>
        ReadOnlyObservableCollection<ISourceItem> ParentItems { get; }
      
        /// <summary>
        /// All of the files that this source item depends on.
        /// </summary>
        ReadOnlyObservableCollection<ISourceItem> DependentItems { get; }

        /// <summary>
        /// Represents files that should <b>not</b> be staged when a plugin-driven file is being staged.
        /// </summary>
        ISet<string> ExcludedDependentFiles { get; }

        /// <summary>
        /// Is the item in any of the distributions
        /// </summary>
        bool IsInDistribution { get; }
        
        /// <summary>
        /// The number of distributions that include the item.
        /// </summary>
        int DistributionInclusionCount { get; set; }

        /// <summary>
        /// A Read-Only property that exposes whether or not any of the dependents of this item have a distribution item.
        /// </summary>
        bool IsAnyDependentItemInDistribution { get; }

        /// <summary>
        /// If the Source Item is missing and not being staged, we have to check to see if other source items require it
        /// </summary>
        bool IsMissing { get; }
       
        /// <summary>
        /// Options the plugins attach to this single item, alongside the collections held by the
        /// solution and by each distribution group. IPluginService hands out copies of the
        /// source-item option set rather than this collection. Items are looked up by absolute path
        /// in a reference-counted ISourceItemsSet, so one ISourceItem can be reached from several
        /// parents. AddDependentItem raises the reference count only when the item is actually
        /// added, so adding the same dependent twice leaves the count unchanged.
        /// ReconnectSourceItemDependencies returns its lists of old and new items in a fixed order:
        /// sources, dependencies, effective dependencies, then transient dependencies.
        /// </summary>
        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        /// <summary>
        /// Causes the item to become virtual by swapping its backing field lookup mechanism.
        /// </summary>
        void MakeVirtual();

        /// <summary>
        /// Reconnects the dependencies of a source item to use the passed in source item.
        /// This will create new dependency information around the passed in item and remove any existing
        /// dependency information. This will also attempt to reconnect disconnected items that are still valid.
        /// </summary>
        /// <param name="oldItem">Source item that used to be used.</param>
        /// <param name="disconnectedItems">A collection of items that are disconnected.</param>
        /// <returns>A collection of lists of old and new items in the order of sources, dependencies, effective dependencies, and transient dependencies.</returns>
        IEnumerable<ReconnectionData> ReconnectSourceItemDependencies(ISourceItem oldItem, IEnumerable<IDistributionItem> disconnectedItems);

        /// <summary>
        /// Adds a dependent source Item to the list
        /// The reference count is incremented if the new item is added
        /// </summary>
        /// <param name="item">Source item to be added</param>
        void AddDependentItem(ISourceItem item);

        /// <summary>
        /// Removes a dependent from the flat list of dependent Items
        /// </summary>
        /// <param name="itemToRemove">Source Item to be removed</param>
        void RemoveDependentItem(ISourceItem itemToRemove);

        /// <summary>
        /// Removes all the dependent items of this source item
        /// </summary>
        void ClearDependentItems();
    
        /// <summary>
        /// Recurses all dependent items and returns any file items (i.e. not a directory)
        /// </summary>
        /// <returns> Enumerable of all FileItems in the dependency tree</returns>
        IEnumerable<ISourceItem> GetDependentFileItems();

        /// <summary>
        /// Recurses all parent items and returns any file items (i.e. not a directory)
        /// </summary>
        /// <returns> Enumerable of all FileItems in the parent tree</returns>
        IEnumerable<ISourceItem> GetParentFileItems();
        
        /// <summary>
        /// Signals that properties have been changed likely as a result of a refresh happening in the solution.
        /// </summary>
        void Refresh();
    }
}
