namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An object that inherits from <see cref="IModelBase"/> and can be resolved at install time to the
    /// the absolute path.
    /// </summary>
    public interface IDistributionRootDirectoryItem : IDistributionDirectoryItem
    {
        /// <summary>
        /// The <see cref="TargetRootDirectory" /> that the directory item will reference at install time. This option cannot be modified.
        /// </summary>
        TargetRootDirectory TargetRootDirectory { get; }

        /// <summary>
        /// The current case-sensitive absolute path on the end-user&apos;s file-system.
        /// </summary>
        string PhysicalPath { get; set; }

        /// <summary>
        /// A path to set for a tooltip hint that will display when the user hovers over the tree item that represents this distribution item. This property cannot be modified.
        /// </summary>
        string TooltipHintPath { get; }
    }
}
