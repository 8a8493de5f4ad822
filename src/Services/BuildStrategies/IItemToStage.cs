namespace NationalInstruments.PackageBuilder.Engine.Services.BuildStrategies
{
    /// <summary>
    /// This interface is used to specifically stage extra items associated with the Distribution into specific locations.
    /// </summary>
    public interface IItemToStage
    {
        /// <summary>
        /// The output-safe name of the item.  If this is a resource or configuration item, it will not have a file extension.  
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The source path to this item's physical location.
        /// </summary>
        string SourceAbsolutePath { get; set; }

        /// <summary>
        /// The destination path the item should be staged as in relation to the staging area.
        /// </summary>
        string DestinationRelativePath { get; }

        /// <summary>
        /// For the items being staged.
        /// </summary>
        bool SourceItemIsDirectory { get; }
    }
}
