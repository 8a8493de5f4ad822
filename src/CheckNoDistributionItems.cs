using NationalInstruments.PackageBuilder.Engine.Models;
using System.Linq;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A rule that checks that a distribution has files
    /// </summary>
    public class CheckNoDistributionItems<T> : IAnalysisRule<T> where T : IDistribution
    {
        /// <summary>
        /// Report an error if a package has no files
        /// </summary>
        /// <param name="distribution"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public IAnalysisReport Execute(T distribution, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // An empty item list is the only failing case; the report carries no details or
            // parameters.
            if (!distribution.DistributionItems.Any())
            {
                return new AnalysisReport(MessageMetadata.PackageWithNoFiles, null, null);
            }
            return null;
        }
    }
}
