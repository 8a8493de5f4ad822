using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Provides the methods necessary for swapping a solution between one Target Directory configuration to another.
    /// A common use-case is a large dependent system might have x64 and x86 builds that differ only in file placements;
    /// using this interface it's possible to convert the layout on-demand for portability or profiling.
    /// </summary>
    public interface ISwapStrategy
    {
        /// <summary>
        /// Together these describe one swap. Targets are added and removed, and the required moves
        /// relocate the items.
        /// </summary>
        IEnumerable<ITargetRootDirectory> TargetsToAdd { get; }
        IEnumerable<ITargetRootDirectory> TargetsToRemove { get; }
        IEnumerable<RequiredTargetMove> RequiredMoves { get; }
    }

    public interface ISwap64ToAnyStrategy : ISwapStrategy
    {
    }

    public interface ISwapAnyTo64Strategy : ISwapStrategy
    {
    }
}
