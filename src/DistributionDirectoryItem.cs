/*
 * Represents a directory entry in a distribution: a distribution item that sets no source item and
 * adds only a copy constructor.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public class DistributionDirectoryItem : DistributionItem, IDistributionDirectoryItem
    {
        public DistributionDirectoryItem(string name, string destinationRelativePath, IDistribution ownerDistribution, IPropertyValidator propertyValidator) : base(name, destinationRelativePath, ownerDistribution, propertyValidator)
        {
        }

        /// <summary>
        /// Copies only the name and destination path; the copy has no owner distribution.
        /// </summary>
        public DistributionDirectoryItem(IDistributionDirectoryItem distributionDirectoryItem, IPropertyValidator propertyValidator)
            : this(distributionDirectoryItem.Name, distributionDirectoryItem.DestinationRelativePath, null, propertyValidator)
        {
        }
    }
}
