using NationalInstruments.PackageBuilder.Engine.Models;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Describes a source root directory's reaction to architecture changes. Meant to be produced by
    /// a plugin for eventual handling by the engine.
    /// </summary>
    public interface IArchitectureSwapper
    {
        /// <summary>
        /// Settable so the engine can assign the architecture being swapped to.
        /// </summary>
        PackageArchitecture Architecture { get; set; }

        /// <summary>
        /// Target roots that must be created for the new architecture.
        /// </summary>
        IEnumerable<ITargetRootDirectory> TargetsToAdd { get; }

        /// <summary>
        /// Target roots that no longer apply and should be dropped.
        /// </summary>
        IEnumerable<ITargetRootDirectory> TargetsToRemove { get; }

        /// <summary>
        /// Moves that carry content from an old target root to its replacement.
        /// </summary>
        IEnumerable<IRequiredTargetMove> RequiredMoves { get; }
    }
}
