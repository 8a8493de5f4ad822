/*
 * Exposes a target root directory as a directory item named after its logical name, with the
 * physical path read from and written to the root directory itself. Weak property-change
 * subscriptions re-raise the root directory's PhysicalPath and TooltipHintPath changes as this
 * item's own notifications.
 */
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <inheritdoc />
    public class DistributionRootDirectoryItem : DistributionDirectoryItem, IDistributionRootDirectoryItem
    {
        /// <inheritdoc />
        public DistributionRootDirectoryItem(TargetRootDirectory targetRootDirectory, IDistribution ownerDistribution)
            : base(targetRootDirectory.LogicalName, targetRootDirectory.LogicalName, null)
        {
            // Assigned directly rather than by adding the item to the distribution's items, so no
            // collection-changed handling runs here.
            OwnerDistribution = ownerDistribution;

            TargetRootDirectory = targetRootDirectory;
            PhysicalPath = targetRootDirectory.PhysicalPath;
            // The weak event manager lets the root directory raise these events without holding
            // this item alive.
            PropertyChangedEventManager.AddHandler(TargetRootDirectory, PhysicalPathChanged, nameof(TargetRootDirectory.PhysicalPath));
            PropertyChangedEventManager.AddHandler(TargetRootDirectory, TooltipHintPathChanged, nameof(TargetRootDirectory.TooltipHintPath));
        }

        /// <inheritdoc />
        public TargetRootDirectory TargetRootDirectory { get; }

        /// <inheritdoc />
        public string TooltipHintPath => TargetRootDirectory.TooltipHintPath;

        /// <inheritdoc />
        public string SuggestedPath => TargetRootDirectory.SuggestedPath;

        /// <inheritdoc />
        public string PhysicalPath
        {
            get => TargetRootDirectory.PhysicalPath;
            set => TargetRootDirectory.PhysicalPath = value;
        }

        private void PhysicalPathChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged(nameof(PhysicalPath));
        }

        private void TooltipHintPathChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged(nameof(TooltipHintPath));
        }
    }
}
