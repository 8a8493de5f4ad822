/*
 * Reports distribution items that are not connected. The distributions of a group are walked
 * lazily, with one row of package name and destination path for each unconnected item. When at
 * least one row exists, those rows become a table with matching headers and the
 * DisconnectedItemsFound message is chosen. Otherwise both outputs stay null and the result is
 * false.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class LogDisconnectedDistributionItems
    {
        public static bool GetInfo(IDistributionGroup distributionGroup, out MessageMetadata messageMetadata, out LogDetails logDetails)
        {
            // Both outputs are set to null first so they are defined on the false path too.
            logDetails = null;
            messageMetadata = null;

            var disconnectedItems = GetDisconnectedItems(distributionGroup);

            // Any pulls from the lazy sequence only until the first unconnected item, so an
            // all-connected group is walked fully but produces nothing.
            if (disconnectedItems.Any())
            {
                var headers = new[] { "Package name", "Destination path" };

                logDetails = LogDetails.CreateTable(headers, disconnectedItems);
                messageMetadata = MessageMetadata.DisconnectedItemsFound;
                return true;
            }

            return false;
        }

        private static IEnumerable<IEnumerable<string>> GetDisconnectedItems(IDistributionGroup distributionGroup)
        {
            foreach (var distribution in distributionGroup.Distributions)
            {
                foreach (var item in distribution.DistributionItems)
                {
                    if (!item.Connected)
                    {
                        // The row order matches the header order: distribution name, then the
                        // item's destination relative path.
                        yield return new[] { distribution.Name, item.DestinationRelativePath };
                    }
                }
            }
        }
    }
}
