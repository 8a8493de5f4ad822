/*
 * Engine-level operations on a solution: analyze, build, clean and deploy distribution groups and
 * feeds, plus source discovery and reconnection of disconnected items. Methods returning ExitCode
 * give one outcome for a whole action, while the others return a plain Task. Every asynchronous
 * method takes a cancellation token.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IBuilder
    {
        /// <summary>
        /// Settable from outside, unlike the rest of the interface, which only exposes operations.
        /// </summary>
        bool Discovering { get; set; }

        Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token);

        Task AnalyzeDistributionGroupsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token);

        Task AnalyzeDistributionGroupsAndFeedsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token);
        
        Task<ExitCode> BuildSolutionAsync(ObservableCollection<IDistributionGroup> distributionGroups, ObservableCollection<IFeed> feeds, CancellationToken token);

        Task<ExitCode> BuildDistributionGroupsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token);

        Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token);

        Task<ExitCode> DeployFeedsAndBuildDependentPackagesAsync(ObservableCollection<IFeed> feeds, CancellationToken token);
		
        Task CleanDistributionGroupsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token);

        Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token);
    
        Task CleanFeedsAsync(ObservableCollection<IFeed> feeds, CancellationToken token);

        Task CleanAsync(IFeed feed, CancellationToken token);

        Task<ExitCode> CleanDistributionGroupsAndFeedsAsync(ObservableCollection<IDistributionGroup> distributionGroups, ObservableCollection<IFeed> feeds, CancellationToken token);

        Task<ExitCode> DeployFeedsAsync(ObservableCollection<IFeed> feeds, CancellationToken token);

        /// <summary>
        /// The task carries no result, so discovered items can only come back through the supplied
        /// source items set or other shared state.
        /// </summary>
        Task DiscoverInputItemsAsync(IEnumerable<ISourceItem> inputItems, ISourceItemsSet sourceItemsSet, CancellationToken token);

        /// <summary>
        /// Synchronous: given a replaced source item and its successor, it returns ReconnectionData
        /// for the matched items.
        /// </summary>
        IEnumerable<ReconnectionData> ReconnectMatchingDisconnectedItems(ISourceItem oldItem, ISourceItem newItem);
    }
}
