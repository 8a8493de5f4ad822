/*
 * Holds what staging needs from a distribution file item: its name, its source path, whether the
 * source is a directory, and its relative destination path.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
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
        /// A non-null staging override replaces the item's normal destination path, so staging can
        /// place a file somewhere other than its regular destination.
        /// </summary>
        public ItemToStage(IDistributionFileItem di) :
            this(di.Name, di.SourceAbsolutePath, di.DestinationRelativePathStagingOverride ?? di.DestinationRelativePath, di.SourceItem.IsDirectory)
        {
        }
    }
}
