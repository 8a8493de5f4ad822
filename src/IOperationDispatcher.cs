using NationalInstruments.PackageBuilder.Engine.Models;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Allows dispatch of operations over a SolutionAggregateService
    /// </summary>
    public interface IOperationDispatcher
    {
        /// <summary>
        /// Dispatches an Operation for the distribution group
        /// </summary>
        /// <param name="distributionGroup"></param>
        /// <param name="token"></param>
        Task DoAsync(IDistributionGroup distributionGroup, Operation operation, CancellationToken token);

        /// <summary>
        /// Dispatches an Operation for the build target
        /// </summary>
        /// <param name="buildTarget"></param>
        /// <param name="token"></param>
        Task DoAsync(IBuildableBase buildTarget, Operation operation, CancellationToken token, bool logStart = true);
    }
}
