namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface that defines the dragging behavior of the TreeView and DataGrid.
    /// </summary>
    public interface IDraggingBehaviorOverrides
    {
        /// <summary>
        /// Determines if the given item should allow a user to drag it.
        /// </summary>
        /// <param name="distributionItemPath">The folder path of the DistributionItem.</param>
        /// <returns>True if the user can drag the item, false otherwise.</returns>
        bool AllowDragging(string distributionItemPath);
    }
}
