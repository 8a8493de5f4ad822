using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    using System.Threading;

    /// <summary>
    /// An interface that handles IDistribution operations and holds collections
    /// of source files <see cref="ISourceItem"/>, distributions <see cref="IDistribution"/>,
    /// and downloadable content <see cref="IFeed"/> for distributions.
    /// </summary>
    public interface ISolution : INotifyPropertyChanged
    {
        /// <summary>
        /// Display name of the solution.
        /// </summary>
        string Name { get; set; }

        string SaveLocation { get; set; }

        /// <summary>
        /// Lookup of source items by absolute path with reference counts; the same set can be
        /// shared by several solutions, so its items are not owned by this one alone.
        /// </summary>
        ISourceItemsSet SourceItemsSet { get; set; }

        /// <summary>
        /// Root items added through AddDiscoverableItemAsync, AddInputItemsAsync or
        /// AddUndiscoverableItem; dependency rediscovery starts from these, and DeleteInputItem
        /// removes them.
        /// </summary>
        ObservableCollection<ISourceItem> InputSourceItems { get; }

        /// <summary>
        /// Read-only view; add or remove items through the input-item methods, not through this
        /// sequence.
        /// </summary>
        IEnumerable<ISourceItem> SourceItems { get; }

        /// <summary>
        /// Every distribution in the solution; add new ones with AddDistribution so the solution
        /// knows about them.
        /// </summary>
        ObservableCollection<IDistribution> Distributions { get; }

        /// <summary>
        /// Build, clean and analysis run per group; the All variants of those methods cover every
        /// group listed here.
        /// </summary>
        ObservableCollection<IDistributionGroup> DistributionGroups { get; }

        /// <summary>
        /// Feeds the packages can be offered through; remove one with DeleteFeed.
        /// </summary>
        ObservableCollection<IFeed> Feeds { get; }

        /// <summary>
        /// Solution-level plugin options; report changes through RaisePluginOptionsChanged so
        /// listeners are notified.
        /// </summary>
        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        bool TestStandMode { get; set; }

        /// <summary>
        /// Builds all distribution groups in a solution.
        /// </summary>
        /// <param name="token">cancellation token.</param>
        Task BuildAllDistributionGroupsAsync(CancellationToken token);

        /// <summary>
        /// Cleans all distribution groups in a solution
        /// </summary>
        /// <param name="token">cancellation token.</param>
        Task CleanAllDistributionGroupsAsync(CancellationToken token);

        /// <summary>
        /// Analyzes the solution (solution model and source items) before distributions are built.
        /// </summary>
        /// <param name="token">cancellation token.</param>
        Task AnalyzeSolutionAsync(CancellationToken token);

        /// <summary>
        /// Cleans the given distribution group
        /// </summary>
        /// <param name="distributionGroup">Distribution group to be cleaned</param>
        /// <param name="token">cancellation token.</param>
        Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token);

        /// <summary>
        /// Analyzes all distribution groups to validate if the models are sufficient to move 
        /// into the build process.
        /// </summary>
        /// <param name="token">cancellation token.</param>
        Task AnalyzeAllDistributionGroupsAsync(CancellationToken token);

        /// <summary>
        /// Analyzes a distribution group to validate if the model is sufficient to move 
        /// into the build process.
        /// </summary>
        /// <param name="distributionGroup">
        /// The distribution group to analyze.
        /// </param>
        /// <param name="token">cancellation token.</param>
        Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token);

        /// <summary>
        /// Performs builds for the distributions in this solution in the given distribution group.
        /// </summary>
        /// <param name="distributionGroup">
        /// The distribution group to build.
        /// </param>
        /// <param name="token">cancellation token.</param>
        Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token);

		/// <summary>
		/// Adds a file to the list of Discoverable Items
		/// </summary>
		/// <param name="path">the path of the file to add</param>
		/// <param name="token">cancellation token.</param>
		/// <param name="index">the index to insert the new item, default of -1 results in appending</param>
		/// <returns></returns>
		Task<ISourceItem> AddDiscoverableItemAsync(string path, CancellationToken token, int? index = null);

        /// <summary>
        /// Adds InputItems for source paths
        /// </summary>
        /// <param name="paths">A collection of paths to create the source item for.</param>
        /// <param name="token">cancellation token.</param>
        /// <returns></returns>
        Task<IEnumerable<ISourceItem>> AddInputItemsAsync(string[] paths, CancellationToken token);

        /// <summary>
        /// Reassigns the input item but does not invoke plugin scan dependencies or other operations not needed such as copying.
        /// </summary>
        /// <param name="sourceItem">The source item to reassign the item to.</param>
        /// <param name="path">The path to reassign the source item to.</param>
        /// <param name="token">cancellation token.</param>
        Task ReassignInputItemAsync(ISourceItem sourceItem, string path, CancellationToken token);

		/// <summary>
		/// Adds a file to the list of Undiscoverable Items
		/// </summary>
		/// <param name="path">the path to the file to add</param>
		/// <param name="index">The index to insert the new item, a value of -1 results in appending. 1 results in inserting at position 1 (after 0) relative to the ITEMS in the list of Discoverable Items.</param>
		/// <returns></returns>
		ISourceItem AddUndiscoverableItem(string path, int? index = null);

        /// <summary>
        /// Deletes the given item from the list of input source items.
        /// </summary>
        /// <param name="itemToDelete">the ISourceItem to delete</param>
        void DeleteInputItem(ISourceItem itemToDelete);

        /// <summary>
        /// Deletes the given feed from the list of feeds in the solution.
        /// </summary>
        /// <param name="feedToDelete">The feed to delete.</param>
        void DeleteFeed(IFeed feedToDelete);

        /// <summary>
        /// Gets the distribution group a given distribution is part of.
        /// </summary>
        /// <param name="distribution">Distribution to find group.</param>
        /// <returns>Distribution group the distribution is part of.</returns>
        IDistributionGroup GetDistributionGroup(IDistribution distribution);

        /// <summary>
        /// Gets all the disconnected distribution items in the solution
        /// </summary>
        /// <returns>IEnumerable of distribution items that are disconnected</returns>
        IEnumerable<IDistributionItem> GetDisconnectedDistributionItems();

        /// <summary>
        /// Add a distribution to the solution.
        /// </summary>
        /// <param name="distribution">
        /// The distribution to add.
        /// </param>
        void AddDistribution(IDistribution distribution);

        /// <summary>
        /// Method for raising the PluginOptionsChanged event
        /// </summary>
        /// <param name="options">
        /// The line options provided by the plugin.
        /// </param>
        void RaisePluginOptionsChanged(IConfigurationOption options);

        /// <summary>
        /// Updates the connections in all of the distribution items.
        /// </summary>
        /// <param name="sourceItem">
        /// The source Item.
        /// </param>
        void UpdateConnections(ISourceItem sourceItem);
    }
}
