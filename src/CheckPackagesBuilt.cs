/*
 * Reports packages in a feed that have not been built successfully. Store and legacy products are
 * skipped. Packages that were never built take priority: if there are any, only they are reported,
 * and packages whose latest build failed are reported only when every package has been built at
 * least once.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A rule that checks that the all the packages in a feed are built
    /// </summary>
    public class CheckPackagesBuilt<T> : IAnalysisRule<T> where T : IFeed
    {
        /// <summary>
        /// Report an error if any packages in the feed are not built
        /// </summary>
        /// <param name="feed"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public IAnalysisReport Execute(T feed, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // Only products that are IPackageProduct are checked; other product kinds in the feed
            // are ignored.
            var packages = feed.Products.OfType<IPackageProduct>().Select(p => p.Package).ToArray();
            var messages = new List<string>();
            var oldMessages = new List<string>();
            foreach (var package in packages)
            {
                if (package.StoreProduct || package.LegacyProduct) continue;
                // Example: a package with a past successful build whose last build failed skips
                // this branch and goes to oldMessages.
                if (!package.BuildStatus.BuildEverSuccessful)
                {
                    messages.Add(package.Name);
                }
                else if (!package.BuildStatus.MostRecentBuildSuccessful)
                {
                    oldMessages.Add(package.Name);
                }
            }
            if (messages.Any())
            {
                LogDetails logDetails = LogDetails.CreateList(messages, false);
                // The early return drops oldMessages, so both lists never appear in one report.
                return new AnalysisReport(MessageMetadata.FeedPackagesNeverBuilt, logDetails,
                    new object[] {feed.Name});
            }
            if (oldMessages.Any())
            {
                LogDetails logDetails = LogDetails.CreateList(oldMessages, false);
                return new AnalysisReport(MessageMetadata.FeedPackagesBuildUnsuccessful, logDetails,
                    new object[] { feed.Name });
            }
            // Null means every checked package's most recent build succeeded, or the feed has no
            // checked packages.
            return null;
        }
    }
}
