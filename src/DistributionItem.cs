/*
 * Models one entry in a distribution: a name, a destination path relative to the distribution, and
 * an optional link to a source item. Disconnect and Reconnect adjust that source item's inclusion
 * count by hand. Name is validated as a Windows file name, for total path length, and for
 * uniqueness among the owner distribution's destination paths.
 */
using System.IO;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class DistributionItem : ModelBase, IDistributionItem
    {
        private ISourceItem sourceItem;
        private string name;

        public DistributionItem(string name, string destinationRelativePath, IDistribution ownerDistribution, IPropertyValidator propertyValidator)
        : base(propertyValidator)
        {
            OwnerDistribution = ownerDistribution;

            RegisterValidationRules();

            Name = name;
            DestinationRelativePath = destinationRelativePath;
        }

        public string DestinationRelativePath { get; set; }
        public string DestinationRelativePathStagingOverride { get; set; }

        /// <summary>
        /// Starts connected; only Disconnect and Reconnect change it.
        /// </summary>
        private bool connected = true;
        public bool Connected
        {
            get { return connected; }
            private set
            {
                SetProperty(ref connected, value);
            }
        }

        public sealed override string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value?.TrimEnd());
            }
        }

        public ISourceItem SourceItem
        {
            get { return sourceItem; }
            set
            {
                // Uses reference equality, so a different source object that compares equal still
                // counts as a change.
                SetProperty(ref sourceItem, value, ObjectReferenceEqualityComparer<ISourceItem>.Default);
            }
        }

        public IDistribution OwnerDistribution { get; }

        public void Disconnect()
        {
            Connected = false;
            // The item is not removed from its distribution here, so the count is lowered directly
            // rather than by a collection removal; sourceItem must be non-null.
            sourceItem.DistributionInclusionCount--;
        }

        public void Reconnect(ISourceItem newSourceItem)
        {
            // Replaces the trailing old name with the new source's name and keeps the parent path.
            // It assumes DestinationRelativePath ends with Name, and it runs before Name changes.
            // For example, "bin\old.dll" with Name "old.dll" and a new source named "new.dll"
            // gives "bin\new.dll".
            var newDestinationRelativePath = Path.Combine(DestinationRelativePath.Substring(0, (DestinationRelativePath.Length - Name.Length)), newSourceItem.Name);

            SourceItem = newSourceItem;
            Name = SourceItem.Name;
            DestinationRelativePath = newDestinationRelativePath;
            // Only the new source's count is raised here; lowering the old one is left to
            // Disconnect.
            newSourceItem.DistributionInclusionCount++;
            Connected = true;
        }

        public override string ToString()
        {
            return Name;
        }

        private void RegisterValidationRules()
        {
            RegisterValidationRule(nameof(Name), value => Validators.ValidateAsWindowsFileName((string)value));
            // Checks the length of the item's parent directory plus the proposed name; when there
            // is no directory part, an empty string is used.
            RegisterValidationRule(nameof(Name), value => Validators.ValidatePathLength(Path.GetDirectoryName(DestinationRelativePath) ?? string.Empty, (string)value));
            RegisterValidationRule(nameof(Name), value => ValidateUniqueName((string)value));
        }

        private string ValidateUniqueName(string newName)
        {
            var destinationPath = Path.Combine(Path.GetDirectoryName(DestinationRelativePath) ?? string.Empty, newName);
            // The destination paths of every other item in the owner; null when there is no owner
            // or no item collection.
            var destinationPaths = OwnerDistribution?.DistributionItems?.Except(new[] { this }).Select(x => x.DestinationRelativePath);
            return Validators.ValidateUniqueName(destinationPath, destinationPaths);
        }
    }
}
