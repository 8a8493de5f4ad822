using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <inheritdoc cref="IBuildStrategySelector"/>
    public class BuildStrategySelector : IBuildStrategySelector
    {
        // Lazy, so only the strategies a run needs are built; the feed strategies bring in the
        // package manager.
        private readonly Lazy<IPackageBuildStrategy> _packageBuildStrategy;
        private readonly Lazy<ISourceDistributionBuildStrategy> _sourceDistributionBuildStrategy;
        private readonly Lazy<IDistributionGroupBuildStrategy> _distributionGroupBuildStrategy;
        private readonly Lazy<ILocalFeedBuildStrategy> _localFeedBuildStrategy;
        private readonly Lazy<IPackageInstallerBuildStrategy> _packageInstallerBuildStrategy;

        public BuildStrategySelector(
            Lazy<IPackageBuildStrategy> packageBuildStrategy,
            Lazy<ISourceDistributionBuildStrategy> sourceDistributionBuildStrategy,
            Lazy<IDistributionGroupBuildStrategy> distributionGroupBuildStrategy,
            Lazy<ILocalFeedBuildStrategy> localFeedBuildStrategy,
            Lazy<IPackageInstallerBuildStrategy> packageInstallerBuildStrategy)
        {
            _packageBuildStrategy = packageBuildStrategy;
            _sourceDistributionBuildStrategy = sourceDistributionBuildStrategy;
            _distributionGroupBuildStrategy = distributionGroupBuildStrategy;
            _localFeedBuildStrategy = localFeedBuildStrategy;
            _packageInstallerBuildStrategy = packageInstallerBuildStrategy;
        }

        /// <summary>
        /// T must be the model interface the strategy takes (or a type derived from it): the
        /// strategies are contravariant, so none of them is an IBuildStrategy of a wider type.
        /// </summary>
        /// <exception cref="NotSupportedException">No strategy builds the model's runtime type.</exception>
        public IBuildStrategy<T> GetStrategy<T>(T model)
        {
            switch (model)
            {
                case IPackage _:
                    return (IBuildStrategy<T>)_packageBuildStrategy.Value;
                case ISourceDistribution _:
                    return (IBuildStrategy<T>)_sourceDistributionBuildStrategy.Value;
                case IDistributionGroup _:
                    return (IBuildStrategy<T>)_distributionGroupBuildStrategy.Value;
                case ILocalFeed _:
                    return (IBuildStrategy<T>)_localFeedBuildStrategy.Value;
                case IPackageInstaller _:
                    return (IBuildStrategy<T>)_packageInstallerBuildStrategy.Value;
                default:
                    throw new NotSupportedException($"No build strategy supports '{model?.GetType().Name}'.");
            }
        }
    }
}
