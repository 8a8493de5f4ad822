using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A rule checking that no  distribution items in a feed have validation errors
    /// </summary>
    public class CheckDistributionItemForValidationErrors : CheckForValidationErrors<IDistributionItem>
    {
        /// <summary>
        /// Format message for this specific rule
        /// </summary>
        protected override MessageMetadata FormatMainMessage(IDistributionItem modelItem, out object[] logMessageParameters)
        {
            // The message takes two parameters, the item name and then its owning distribution, in
            // that order.
            logMessageParameters = new object[] { modelItem.Name, modelItem.OwnerDistribution };
            return MessageMetadata.DistributionItemHasInvalidPropertyValues; 
        }
    }
}
