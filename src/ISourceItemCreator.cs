using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Creates source items, or reuses the ones already in the solution.
    /// </summary>
    public interface ISourceItemCreator
    {
        /// <summary>
        /// Checks by absolute path whether the solution already has this item.
        /// </summary>
        bool SourceItemExists(string absolutePath);

        /// <summary>
        /// Creates a new local source item reference if none already exists, or uses the existing one if already present in the solution.
        /// This will also create or add an existing one a source item that is a parent directory of this item.
        /// </summary>
        /// <param name="path">The absolute path (including path segments) to the solution item.</param>
        ISourceItem GetOrCreateItemReference(string path, bool isVirtual = false);

        /// <summary>
        /// Creates a directory item that will not be scanned for dependencies.
        /// </summary>
        ISourceItem CreateUndiscoverableDirectory(string absolutePath);
    }
}
