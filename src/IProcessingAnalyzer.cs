/*
 * Runs analysis over a whole distribution group asynchronously, and can be cancelled through the
 * token.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IProcessingAnalyzer
    {
        Task ProcessingAnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token);
    }
}
