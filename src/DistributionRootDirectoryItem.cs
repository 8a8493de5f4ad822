/*
 * A top-level directory item that fronts a TargetRootDirectory: its name and destination path are
 * the target's logical name, and PhysicalPath reads and writes straight through to the target.
 * Property changes on the target are passed on as PhysicalPath and TooltipHintPath change
 * notifications.
 */
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class DistributionRootDirectoryItem : DistributionDirectoryItem, IDistributionRootDirectoryItem
    {
        public DistributionRootDirectoryItem(TargetRootDirectory targetRootDirectory, IDistribution ownerDistribution) :
            base(targetRootDirectory.LogicalName, targetRootDirectory.LogicalName, ownerDistribution, null)
        {
            TargetRootDirectory = targetRootDirectory;
            PhysicalPath = targetRootDirectory.PhysicalPath;

            // Weak-event subscriptions filtered by property name, so the target does not keep this
            // item alive through its handlers.
            PropertyChangedEventManager.AddHandler(TargetRootDirectory, PhysicalPathChanged, nameof(PhysicalPath));
            PropertyChangedEventManager.AddHandler(TargetRootDirectory, TooltipHintPathChanged, nameof(TooltipHintPath));
        }

        public TargetRootDirectory TargetRootDirectory { get; }
        public string TooltipHintPath => TargetRootDirectory.TooltipHintPath;

        public string PhysicalPath
        {
            get { return TargetRootDirectory.PhysicalPath; }
            // Writes to the target; the change notification then comes back through
            // PhysicalPathChanged.
            set { TargetRootDirectory.PhysicalPath = value; }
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
