using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Runs operations through the build strategies, logs each one's start and outcome and records
    /// every outcome in the build state. Failures and cancellations are recorded, never thrown.
    /// </summary>
    public class OperationDispatcher : IOperationDispatcher
    {
        private readonly IBuildStrategySelector _strategySelector;
        private readonly IBuildState _buildState;
        private readonly ILogger _logger;
        private readonly IDirectoryManager _directoryManager;

        public OperationDispatcher(IBuildStrategySelector strategySelector, IBuildState buildState, ILogger logger, IDirectoryManager directoryManager)
        {
            _strategySelector = strategySelector;
            _buildState = buildState;
            _logger = logger;
            _directoryManager = directoryManager;
        }

        /// <summary>
        /// The group itself is no build target: a failed or canceled group analysis or processing
        /// stage is recorded against each of its distributions, which then go no further.
        /// </summary>
        public async Task DoAsync(IDistributionGroup distributionGroup, Operation operation, CancellationToken token)
        {
            var strategy = _strategySelector.GetStrategy(distributionGroup);
            var distributions = distributionGroup.Distributions.ToList();
            switch (operation)
            {
                case Operation.Analyze:
                    if (await DoGroupStepAsync(distributionGroup, Operation.Analyze, () => strategy.AnalyzeAsync(distributionGroup, token), distributions))
                    {
                        foreach (var distribution in distributions)
                        {
                            await DoAsync(distribution, Operation.Analyze, token);
                        }
                    }
                    break;

                case Operation.Build:
                    // Pre-build analysis, then the processing stage, which every distribution's
                    // stager copies from, so it must finish first.
                    if (await DoGroupStepAsync(distributionGroup, Operation.Analyze, () => strategy.AnalyzeAsync(distributionGroup, token), distributions) &&
                        await DoGroupStepAsync(distributionGroup, Operation.Stage, () => strategy.BuildAsync(distributionGroup, token), distributions))
                    {
                        var processingStageDirectory = _directoryManager.GetStageDirectoryFullPath(distributionGroup);
                        foreach (var distribution in distributions)
                        {
                            // A lone distribution with TestStandMode off was processing-staged
                            // straight into its data directory, so it has nothing to copy.
                            distribution.SkipStaging = processingStageDirectory.PathEquals(_directoryManager.GetStageDataDirectoryFullPath(distribution));
                            await DoAsync(distribution, Operation.Build, token);
                        }
                    }
                    break;

                case Operation.Clean:
                    foreach (var distribution in distributions)
                    {
                        await DoAsync(distribution, Operation.Clean, token);
                    }
                    // The distributions have their own results, so the group's clean is recorded
                    // once, with no target.
                    await DoGroupStepAsync(distributionGroup, Operation.Clean, () => strategy.CleanAsync(distributionGroup, token), new IBuildableBase[] { null });
                    break;

                default:
                    throw new NotSupportedException($"{operation} is not an operation on a distribution group.");
            }
        }

        /// <summary>
        /// Build means build for a distribution and Deploy means build for a feed. A distribution
        /// with pre-build analysis enabled, and any feed, is analyzed first and goes no further if
        /// that fails.
        /// </summary>
        public async Task DoAsync(IBuildableBase buildTarget, Operation operation, CancellationToken token, bool logStart = true)
        {
            if (logStart)
            {
                LogOutcome(buildTarget.Name, operation, PublicStrings.StartedLower);
            }

            if ((operation == Operation.Build && buildTarget is IDistribution { PrebuildAnalysisEnabled: true } || operation == Operation.Deploy) &&
                await DoStepAsync(buildTarget, Operation.Analyze, token) != OperationResult.Success)
            {
                return;
            }

            await DoStepAsync(buildTarget, operation, token);
        }

        private async Task<OperationResult> DoStepAsync(IBuildableBase buildTarget, Operation operation, CancellationToken token)
        {
            var status = await RunAsync(() => RunStrategyAsync(buildTarget, operation, token), operation, buildTarget.Name);
            _buildState.RecordOperationResult(status, operation, buildTarget);
            return status;
        }

        private async Task<bool> DoGroupStepAsync(IDistributionGroup distributionGroup, Operation operation, Func<Task> step, IEnumerable<IBuildableBase> recordTargets)
        {
            LogOutcome(distributionGroup.Name, operation, PublicStrings.StartedLower);
            var status = await RunAsync(step, operation, distributionGroup.Name);
            if (status != OperationResult.Success)
            {
                foreach (var target in recordTargets)
                {
                    _buildState.RecordOperationResult(status, operation, target);
                }
            }
            return status == OperationResult.Success;
        }

        private async Task<OperationResult> RunAsync(Func<Task> step, Operation operation, string name)
        {
            var status = await GetResultAsync(step, _logger, operation, name);
            LogOutcome(name, operation, status == OperationResult.Success ? PublicStrings.Successful
                : status == OperationResult.Canceled ? PublicStrings.CanceledByUser : PublicStrings.FailedLower);
            return status;
        }

        /// <summary>
        /// Runs the step and gives its outcome. A HandledException was logged where it was thrown;
        /// any other exception is logged here.
        /// </summary>
        internal static async Task<OperationResult> GetResultAsync(Func<Task> step, ILogger logger, Operation operation, string name)
        {
            try
            {
                await step();
                return OperationResult.Success;
            }
            catch (OperationCanceledException)
            {
                return OperationResult.Canceled;
            }
            catch (HandledException)
            {
                return OperationResult.Failure;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, operation, Duration.Stateful, 0, name, null, ex);
                return OperationResult.Failure;
            }
        }

        private void LogOutcome(string name, Operation operation, string outcome)
        {
            _logger.Info($"{name}: {OperationConverter.GetOperation(operation)} {outcome}", operation);
        }

        /// <summary>
        /// The strategies are contravariant, so each model is passed to the selector as its own
        /// interface; any other type gets the selector's NotSupportedException.
        /// </summary>
        private Task RunStrategyAsync(IBuildableBase buildTarget, Operation operation, CancellationToken token)
        {
            switch (buildTarget)
            {
                case IPackage package:
                    return RunStrategyAsync(_strategySelector.GetStrategy(package), package, operation, token);
                case ISourceDistribution sourceDistribution:
                    return RunStrategyAsync(_strategySelector.GetStrategy(sourceDistribution), sourceDistribution, operation, token);
                case ILocalFeed localFeed:
                    return RunStrategyAsync(_strategySelector.GetStrategy(localFeed), localFeed, operation, token);
                case IPackageInstaller packageInstaller:
                    return RunStrategyAsync(_strategySelector.GetStrategy(packageInstaller), packageInstaller, operation, token);
                default:
                    return RunStrategyAsync(_strategySelector.GetStrategy(buildTarget), buildTarget, operation, token);
            }
        }

        private static Task RunStrategyAsync<T>(IBuildStrategy<T> strategy, T model, Operation operation, CancellationToken token)
        {
            switch (operation)
            {
                case Operation.Analyze:
                    return strategy.AnalyzeAsync(model, token);
                case Operation.Clean:
                    return strategy.CleanAsync(model, token);
                // A feed strategy's build is the feed's deploy.
                case Operation.Build:
                case Operation.Deploy:
                    return strategy.BuildAsync(model, token);
                default:
                    throw new NotSupportedException($"{operation} is not a build strategy operation.");
            }
        }
    }
}
