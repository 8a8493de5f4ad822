/*
 * Finds package relationships whose target package could not be resolved and reports all of them
 * as one analysis error. Only IPackage distributions in the group are examined. Each relationship
 * with a null Package produces a message naming the owning package and the relationship's name,
 * file name and version.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Analysis rule: Packages must not contain any relationships without packages.
    /// </summary>
    public class CheckForMissingPackageRelationships : IAnalysisRule<IDistributionGroup>
    {
        /// <inheritdoc/>
        public IAnalysisReport Execute(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // A hash set keeps identical messages, from the same package and relationship data,
            // from appearing twice in the report.
            var potentialErrorsHashSet = new HashSet<string>();

            var packages = distributionGroup.Distributions.OfType<IPackage>();

            foreach (var package in packages)
            {
                var relationships = package.PackageRelationships;

                foreach (var relationship in relationships)
                {
                    // A null Package is the only sign of a missing relationship target; name and
                    // version are used only for the message text.
                    if (relationship.Package == null)
                    {
                        var packageRelationshipError = ("Package '{0}' references '{1}' (filename '{2}', version '{3}') " +
                                                        "which could not be found in the solution and is not installed.")
                            .FormatUserText(package.Name, relationship.Name, relationship.PackageName, relationship.Version);

                        potentialErrorsHashSet.Add(packageRelationshipError);
                    }
                }
            }

            if (potentialErrorsHashSet.Any())
            {
                var logDetails = LogDetails.CreateList(potentialErrorsHashSet, false);
                return new AnalysisReport(MessageMetadata.ReferencesToMissingPackages, logDetails, null);
            }

            // Returning null tells Analyzer there is nothing to report for this group.
            return null;
        }
    }
}
