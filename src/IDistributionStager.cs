/*
 * Asynchronously stages a single distribution; the cancellation token lets a long staging run be
 * stopped.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IDistributionStager
    {
        Task StageAsync(IDistribution distribution, CancellationToken cancellationToken);
    }
}
