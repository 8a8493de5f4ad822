/*
 * Stages a whole distribution group asynchronously, whereas IDistributionStager works on a single
 * distribution.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IProcessingStager
    {
        Task ProcessingStageAsync(IDistributionGroup distributionGroup, CancellationToken cancellationToken);     
    }
}
