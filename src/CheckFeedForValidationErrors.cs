using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A rule checking that a feed has no validation errors
    /// </summary>
    public class CheckFeedForValidationErrors<T> : CheckForValidationErrors<T> where T : IFeed
    {
        /// <summary>
        /// Format message for this specific rule
        /// </summary>
        protected override MessageMetadata FormatMainMessage(T modelItem, out object[] logMessageParameters)
        {
            // Feeds reuse the installer or repository message with the feed name as its only
            // parameter.
            logMessageParameters = new object[] { modelItem.Name };
            return MessageMetadata.PackageInstallerOrRepositoryValidationErrorsFound;
        }
    }
}
