namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Item placed at a destination inside a distribution. It may be connected to a source item, or
    /// disconnected from one.
    /// </summary>
    public interface IDistributionItem : IModelBase
    {
        /// <summary>
        /// Gets or sets the destination relative path.
        /// </summary>
        /// <remarks>
        /// Distribution items are either sibling items or items of a distribution root, think Ni1082 {EP_Root}/NI-VISA.
        /// The {EP_Root} is input to this string. This string represents the path of respect to a distribution root.
        /// </remarks>
        string DestinationRelativePath { get; set; }

        /// <summary>
        /// When set, replaces the destination path used during staging.
        /// </summary>
        string DestinationRelativePathStagingOverride { get; set; }

        /// <summary>
        /// False once Disconnect has been called or the source item is gone. Reconnect restores the
        /// link.
        /// </summary>
        bool Connected { get; }

        ISourceItem SourceItem { get; set; }

        /// <summary>
        /// The distribution that currently holds this item. Use MoveToDistribution to change it.
        /// </summary>
        IDistribution OwnerDistribution { get; set; }

        void MoveToDistribution(IDistribution newDistribution);

        void Disconnect();

        void Reconnect(ISourceItem sourceItem);

        void Delete();

        /// <summary>
        /// Raised after Delete so that holders can drop their references.
        /// </summary>
        event System.EventHandler Deleted;
    }

    public interface IDistributionDirectoryItem : IDistributionItem
    {
    }
}
