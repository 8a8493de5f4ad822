using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Contains a reference to a source item.
    /// </summary>
    /// <remarks>
    /// Reference increments each time a solution item is added in a distribution.
    /// </remarks>
    public interface ISourceItem : IModelBase, ITransientDependenciesContainer
    {
        /// <summary>
        /// Gets or sets the source relative path.
        /// </summary>
        /// <remarks>
        /// Distribution items are either sibling items or items of a distribution root, think Ni1082 {EP_Root}/NI-VISA.
        /// The {EP_Root} is input to this string. This string represents the path of respect to a distribution root.
        /// </remarks>
        string RelativePath { get; set; }

        /// <summary>
        /// Absolute location on disk. RelativePath is relative to the solution.
        /// </summary>
        string AbsolutePath { get; }

        string DirectoryName { get; }

        /// <summary>
        /// Marks an item that stands in for its parent directory.
        /// </summary>
        bool IsProxyForParentDirectory { get; set; }

        bool IsDirectory { get; }

        bool IsDiscoverable { get; }

        /// <summary>
        /// A virtual item has no backing file. MakeVirtual switches an item to this state.
        /// </summary>
        bool IsVirtual { get; }

        /// <summary>
        /// When a plugin indicates it will invoke the staging process on an ISourceItem (such as LabVIEW's ProjectItem), this property indicates that fact.
        /// </summary>
        /// <remarks>
        /// Don't assume this state is valid on deserialization, always set it to false to force the plugin to update it.
        /// </remarks>
        bool PluginWillStage { get; set; }

        /// <summary>
        /// Items that depend on this one. DependentItems are the items this one depends on.
        /// </summary>
        ReadOnlyObservableCollection<ISourceItem> ParentItems { get; }

        ReadOnlyObservableCollection<ISourceItem> DependentItems { get; }

        /// <summary>
        /// Paths of files referenced by this item but explicitly excluded from distribution staging.
        /// </summary>
        ISet<string> ExcludedDependentFiles { get; }

        /// <summary>
        /// True while DistributionInclusionCount marks the item as placed in a distribution.
        /// </summary>
        bool IsInDistribution { get;  }

        /// <summary>
        /// Reference count that rises for each distribution that includes the item. ISourceItemsSet
        /// recalculates it.
        /// </summary>
        int DistributionInclusionCount { get; set; }

        bool IsAnyDependentItemInDistribution { get; }

        /// <summary>
        /// True when the path no longer exists. NonMissingDependencies leaves out such items.
        /// </summary>
        bool IsMissing { get; }

        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        IEnumerable<ISourceItem> NonMissingDependencies { get; }

        void MakeVirtual();

        /// <summary>
        /// Reconnects this item's dependencies when the item that is being replaced is an item in a child distribution.
        /// When this scenario is met, references to the old item need to be redirected to their distribution items.
        /// </summary>
        IEnumerable<ReconnectionData> ReconnectDependencies(ISourceItem oldItem, IEnumerable<IDistributionItem> disconnectedItems);

        /// <summary>
        /// These edit the dependency graph. Keep ParentItems consistent on both ends.
        /// </summary>
        void AddDependentItem(ISourceItem item);

        void RemoveDependentItem(ISourceItem itemToRemove);

        void ClearDependentItems();

        IEnumerable<ISourceItem> GetDependentFileItems();

        IEnumerable<ISourceItem> GetParentFileItems();

        /// <summary>
        /// Re-reads the item's state from disk.
        /// </summary>
        void Refresh();

        string GetRelativePathTo(ISourceItem sourceItem);
    }
}
