using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An object that inherits from <see cref="IModelBase"/> and knows about its destination while being staged
    /// and the source item that it is to be staged from.
    /// </summary>
    public interface IDistributionItem : IModelBase, INotifyPropertyChanged, INotifyDataErrorInfo, IDataErrorInfo
    {
        /// <summary>
        /// TheDestination relative path to the staging directory AND to the referencing root directory if the path exists in a root directory.
        /// </summary>
        string DestinationRelativePath { get; set; }

        /// <summary>
        /// The DestinationRelativePathStagingOverride used to override the location of the targetRootDirectory item when
        /// it can't be known at the time of configuration, such as when the stage directory needs to be known.
        /// </summary>
        string DestinationRelativePathStagingOverride { get; set; }

        /// <summary>
        /// Is the item part of a currently opened solution?
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// The source item in the solution used to stage the file to it's <see cref="DestinationRelativePath"/> location.
        /// </summary>
        ISourceItem SourceItem { get; set; }

        /// <summary>
        /// The <see cref="IDistribution"/> that contains this item.
        /// </summary>
        IDistribution OwnerDistribution { get; }

        /// <summary>
        /// Disconnects this distribution item from it's source item without deleting it from a distribution.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Reconnect this distribution item to a new source item that can be staged.
        /// </summary>
        /// <param name="sourceItem">The new source item to be associated with.</param>
        void Reconnect(ISourceItem sourceItem);
    }
}
