using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface defining a match inside of our exclusion manager.
    /// </summary>
    public interface IMatch
    {
        /// <summary>
        /// Returns CopyMatch, Exclude, Clude value
        /// </summary>
        string ExportString { get; }

        /// <summary>
        /// Indicates whether our match, according to some rule, matches the provided item.
        /// </summary>
        /// <param name="sourceItem">Item to match against.</param>
        /// <param name="fileSystemAccessor"><see cref="IFileSystemAccessor"/> to use, as we cannot store a <see cref="IFileSystemAccessor"/> in these objects.</param>
        /// <returns>Whether the item matches according to the rule.</returns>
        bool IsMatch(ISourceItem sourceItem, IFileSystemAccessor fileSystemAccessor);
    }
}
