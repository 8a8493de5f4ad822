/*
 * Root model of a solution: input source items and the tracked source item set, distributions,
 * distribution groups and feeds, plus async build, clean and analyze operations per group or for
 * all groups, each cancellable through a CancellationToken. Source items enter through
 * AddDiscoverableItemsAsync or AddUndiscoverableDirectories, both with an optional index, and
 * leave through DeleteInputItem.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface ISolution : INotifyPropertyChanged
    {
        string Name { get; set; }

        string SaveLocation { get; set; }

        ISourceItemsSet SourceItemsSet { get; set; }

        ObservableCollection<ISourceItem> InputSourceItems { get; }

        IEnumerable<ISourceItem> SourceItems { get; }

        ObservableCollection<IDistribution> Distributions { get; }

        ObservableCollection<IDistributionGroup> DistributionGroups { get; }

        ObservableCollection<IFeed> Feeds { get; }

        bool TestStandMode { get; set; }

        /// <summary>
        /// Contains specialized 3rd-party configuration options.
        /// </summary>
        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        Task BuildAllDistributionGroupsAsync(CancellationToken token);

        Task CleanAllDistributionGroupsAsync(CancellationToken token);

        Task AnalyzeSolutionAsync(CancellationToken token);

        Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token);

        Task AnalyzeAllDistributionGroupsAsync(CancellationToken token);

        Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token);

        Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token);

        /// <summary>
        /// Returns the source items added; index is an optional insertion position.
        /// </summary>
        Task<IEnumerable<ISourceItem>> AddDiscoverableItemsAsync(IEnumerable<string> paths, CancellationToken token, int? index = null);

        Task ReassignInputItemAsync(ISourceItem sourceItem, string path, CancellationToken token);

        IEnumerable<ISourceItem> AddUndiscoverableDirectories(IEnumerable<string> paths, int? index = null);

        void DeleteInputItem(ISourceItem itemToDelete);

        void DeleteFeed(IFeed feedToDelete);

        /// <summary>
        /// Returns distribution items that are disconnected from their source items.
        /// </summary>
        IEnumerable<IDistributionItem> GetDisconnectedDistributionItems();

        void AddDistribution(IDistribution distribution);

        void RaisePluginOptionsChanged(IConfigurationOption options);

        void UpdateConnections(ISourceItem sourceItem);
    }
}
