/*
 * Strategy interfaces decide how each model is built, cleaned and analyzed. The selector returns a
 * strategy for a given model, and the empty sub-interfaces tie strategies to specific distribution
 * and feed kinds, such as packages, source distributions, local feeds and package installers.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Selects the build strategy for a model.
    /// </summary>
    public interface IBuildStrategySelector
    {
        /// <summary>
        /// T is inferred from the argument's static type, so the strategy requested matches the
        /// declared type passed in, which may differ from the runtime type.
        /// </summary>
        IBuildStrategy<T> GetStrategy<T>(T model);
    }

    public interface IBuildStrategy<in T>
    {
        Task BuildAsync(T model, CancellationToken token);

        Task CleanAsync(T model, CancellationToken token);

        Task AnalyzeAsync(T model, CancellationToken token);
    }

    public interface IDistributionBuildStrategy<in T> : IBuildStrategy<T> where T : IDistribution
    {
    }

    public interface IFeedBuildStrategy<in T> : IBuildStrategy<T> where T : IFeed
    {
    }

    public interface IPackageBuildStrategy : IDistributionBuildStrategy<IPackage>
    {
    }

    public interface ISourceDistributionBuildStrategy : IDistributionBuildStrategy<ISourceDistribution>
    {
    }

    public interface IDistributionGroupBuildStrategy : IBuildStrategy<IDistributionGroup>
    {
    }

    public interface ILocalFeedBuildStrategy : IFeedBuildStrategy<ILocalFeed>
    {
    }

    public interface IPackageInstallerBuildStrategy : IFeedBuildStrategy<IPackageInstaller>
    {
    }
}
