using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <inheritdoc />
    public class DistributionDirectoryItem : DistributionItem, IDistributionDirectoryItem
    {
        /// <inheritdoc />
        public DistributionDirectoryItem(string name, string destinationRelativePath, IPropertyValidator propertyValidator)
            : base(name, destinationRelativePath, propertyValidator)
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public DistributionDirectoryItem(IDistributionDirectoryItem distributionDirectoryItem, IPropertyValidator propertyValidator)
            : this(distributionDirectoryItem.Name, distributionDirectoryItem.DestinationRelativePath, propertyValidator)
        {
        }
    }
}
