using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Each public action is one user-initiated action of the build state: its operations go
    /// through the dispatcher, which records their results, and the action's end gives the exit
    /// code.
    /// </summary>
    public class Builder : IBuilder
    {
        private readonly IOperationDispatcher _operationDispatcher;
        private readonly IBuildState _buildState;
        // Lazy, because the discovery service takes this builder in its constructor.
        private readonly Lazy<IDiscoveryService> _discoveryService;
        private readonly ISolutionProvider _solutionProvider;
        private readonly ILogger _logger;

        public Builder(
            IOperationDispatcher operationDispatcher,
            IBuildState buildState,
            Lazy<IDiscoveryService> discoveryService,
            ISolutionProvider solutionProvider,
            ILogger logger)
        {
            _operationDispatcher = operationDispatcher;
            _buildState = buildState;
            _discoveryService = discoveryService;
            _solutionProvider = solutionProvider;
            _logger = logger;
        }

        /// <summary>
        /// While set, the solution disconnects the distribution items of removed source items
        /// instead of deleting them, so discovery can reconnect them.
        /// </summary>
        public bool Discovering { get; set; }

        public Task AnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Analyze, () => DoAsync(new[] { distributionGroup }, Operation.Analyze, token));
        }

        public Task AnalyzeDistributionGroupsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Analyze, () => DoAsync(distributionGroups, Operation.Analyze, token));
        }

        /// <summary>
        /// The groups' feeds are the feeds their packages are published to.
        /// </summary>
        public Task AnalyzeDistributionGroupsAndFeedsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token)
        {
            var feeds = distributionGroups.SelectMany(g => g.Distributions).OfType<IPackage>().SelectMany(p => p.Feeds).Distinct().ToList();
            return RunActionAsync(UserInitiatedAction.Analyze, async () =>
            {
                await DoAsync(distributionGroups, Operation.Analyze, token);
                await DoAsync(feeds, Operation.Analyze, token);
            });
        }

        /// <summary>
        /// Packages are built before the feeds that hold them are deployed.
        /// </summary>
        public Task<ExitCode> BuildSolutionAsync(ObservableCollection<IDistributionGroup> distributionGroups, ObservableCollection<IFeed> feeds, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.BuildSolution, async () =>
            {
                await DoAsync(distributionGroups, Operation.Build, token);
                await DoAsync(feeds, Operation.Deploy, token);
            });
        }

        public Task<ExitCode> BuildDistributionGroupsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.BuildPackages, () => DoAsync(distributionGroups, Operation.Build, token));
        }

        public Task BuildAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.BuildPackages, () => DoAsync(new[] { distributionGroup }, Operation.Build, token));
        }

        /// <summary>
        /// The packages that depend on the feeds are those published to them. They are built
        /// through their groups, because a package stages from its group's processing stage.
        /// </summary>
        public Task<ExitCode> DeployFeedsAndBuildDependentPackagesAsync(ObservableCollection<IFeed> feeds, CancellationToken token)
        {
            var distributionGroups = _solutionProvider.Solution.DistributionGroups
                .Where(g => g.Distributions.OfType<IPackage>().Any(p => p.Feeds.Intersect(feeds).Any()))
                .ToList();
            return RunActionAsync(UserInitiatedAction.BuildSolution, async () =>
            {
                await DoAsync(feeds, Operation.Deploy, token);
                await DoAsync(distributionGroups, Operation.Build, token);
            });
        }

        public Task CleanDistributionGroupsAsync(ObservableCollection<IDistributionGroup> distributionGroups, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Clean, () => DoAsync(distributionGroups, Operation.Clean, token));
        }

        public Task CleanAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Clean, () => DoAsync(new[] { distributionGroup }, Operation.Clean, token));
        }

        public Task CleanFeedsAsync(ObservableCollection<IFeed> feeds, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Clean, () => DoAsync(feeds, Operation.Clean, token));
        }

        public Task CleanAsync(IFeed feed, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Clean, () => DoAsync(new[] { feed }, Operation.Clean, token));
        }

        public Task<ExitCode> CleanDistributionGroupsAndFeedsAsync(ObservableCollection<IDistributionGroup> distributionGroups, ObservableCollection<IFeed> feeds, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.Clean, async () =>
            {
                await DoAsync(distributionGroups, Operation.Clean, token);
                await DoAsync(feeds, Operation.Clean, token);
            });
        }

        public Task<ExitCode> DeployFeedsAsync(ObservableCollection<IFeed> feeds, CancellationToken token)
        {
            return RunActionAsync(UserInitiatedAction.DeployFeeds, () => DoAsync(feeds, Operation.Deploy, token));
        }

        /// <summary>
        /// Discovery merges its results into the current solution's source items. Its outcome is
        /// recorded, not thrown.
        /// </summary>
        public async Task DiscoverInputItemsAsync(IEnumerable<ISourceItem> inputItems, ISourceItemsSet sourceItemsSet, CancellationToken token)
        {
            _buildState.RecordActionStart(UserInitiatedAction.Discover);
            Discovering = true;
            // Every outcome comes back as a result, so discovery always ends here.
            var status = await OperationDispatcher.GetResultAsync(
                () => Task.Run(() => _discoveryService.Value.DiscoverInputItems(inputItems, token, out _), token),
                _logger, Operation.Discover, null);
            Discovering = false;

            _buildState.RecordOperationResult(status, Operation.Discover, null);
            _buildState.RecordActionEnd();
        }

        /// <summary>
        /// Runs at once, not when the result is enumerated: callers may ignore the result.
        /// </summary>
        public IEnumerable<ReconnectionData> ReconnectMatchingDisconnectedItems(ISourceItem oldItem, ISourceItem newItem)
        {
            var reconnections = new List<ReconnectionData>();
            foreach (var distributionItem in _solutionProvider.Solution.GetDisconnectedDistributionItems().Where(i => oldItem.Equals(i.SourceItem)).ToList())
            {
                var previousSourceItem = distributionItem.SourceItem;
                distributionItem.Reconnect(newItem);
                reconnections.Add(new ReconnectionData(previousSourceItem, newItem, distributionItem));
            }
            return reconnections;
        }

        private async Task<ExitCode> RunActionAsync(UserInitiatedAction action, Func<Task> run)
        {
            _buildState.RecordActionStart(action);
            await run();
            return _buildState.RecordActionEnd();
        }

        private async Task DoAsync(IEnumerable<IDistributionGroup> distributionGroups, Operation operation, CancellationToken token)
        {
            foreach (var distributionGroup in distributionGroups.ToList())
            {
                await _operationDispatcher.DoAsync(distributionGroup, operation, token);
            }
        }

        private async Task DoAsync(IEnumerable<IFeed> feeds, Operation operation, CancellationToken token)
        {
            foreach (var feed in feeds.ToList())
            {
                await _operationDispatcher.DoAsync(feed, operation, token);
            }
        }
    }
}
