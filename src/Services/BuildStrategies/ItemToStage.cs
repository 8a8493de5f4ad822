namespace NationalInstruments.PackageBuilder.Engine.Services.BuildStrategies
{
    /// <summary>
    /// A staging entry copied from a distribution file item; only the source path can change
    /// afterwards.
    /// </summary>
    public class ItemToStage : IItemToStage
    {
        public string Name { get; }
        public string SourceAbsolutePath { get; set; }
        public string DestinationRelativePath { get; }
        public bool SourceItemIsDirectory { get; }

        private ItemToStage(string name, string sourceAbsolutePath, string destinationRelativePath, bool sourceItemIsDirectory)
        {
            Name = name;
            SourceAbsolutePath = sourceAbsolutePath;
            DestinationRelativePath = destinationRelativePath;
            SourceItemIsDirectory = sourceItemIsDirectory;
        }
        /// <summary>
        /// A non-null staging override destination takes precedence over the regular destination.
        /// The directory flag comes from the item's source item.
        /// </summary>
        public ItemToStage(IDistributionFileItem di) : this (di.Name, di.SourceAbsolutePath, di.DestinationRelativePathStagingOverride ?? di.DestinationRelativePath, di.SourceItem.IsDirectory)
        {
        }
    }
}
