using System.Linq;
using NationalInstruments.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Extension methods for performing null-safe and easy lookups in an <see cref="ISolution"/> structure.
    /// </summary>
    public static class ISolutionExtensions
    {
        #region Static Methods

        /// <summary>
        /// Gets the distribution group that a distribution belongs to
        /// </summary>
        public static IDistributionGroup GetDistributionGroup(this ISolution solution, IDistribution distribution)
        {
            Verifier.VerifyArgumentIsNotNull(solution, nameof(solution));
            Verifier.VerifyArgumentIsNotNull(distribution, nameof(distribution));

            // Returns the first group whose Distributions contains the distribution, or null if
            // none does. Membership uses that collection's own equality.
            return solution.DistributionGroups.FirstOrDefault(g => g.Distributions.Contains(distribution));
        }

        #endregion Static Methods
    }
}
