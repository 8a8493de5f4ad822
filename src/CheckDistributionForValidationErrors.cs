using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A rule checking that no distributions in a feed have validation errors
    /// </summary>
    public class CheckDistributionForValidationErrors<T> : CheckForValidationErrors<T> where T: IDistribution
    {
        /// <summary>
        /// Format message for this specific rule
        /// </summary>
        protected override MessageMetadata FormatMainMessage(T modelItem, out object[] logMessageParameters)
        {
            logMessageParameters = new object[] { modelItem.Name};
            // Packages get their own message; any other distribution shares the installer or
            // repository message.
            return modelItem is IPackage ? MessageMetadata.PackageValidationErrorsFound : MessageMetadata.PackageInstallerOrRepositoryValidationErrorsFound;
        }
    }
}
