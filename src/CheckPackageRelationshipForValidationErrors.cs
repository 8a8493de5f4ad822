using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{ 
    /// <summary>
    /// A rule checking that no package relationship in a feed have validation errors
    /// </summary>
    public class CheckPackageRelationshipForValidationErrors : CheckForValidationErrors<IPackageRelationship>
    {
        /// <summary>
        /// Format message for this specific rule
        /// </summary>
        protected override MessageMetadata FormatMainMessage(IPackageRelationship modelItem, out object[] logMessageParameters)
        {
            // Parameter order is the relationship name, then its owner, matching the message's
            // placeholders.
            logMessageParameters = new object[] { modelItem.Name,  modelItem.Owner};
            return MessageMetadata.PackageRelationshipValidationErrorsFound;
        }
    }
}
