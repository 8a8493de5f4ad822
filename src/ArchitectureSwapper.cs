/*
 * Chooses one of two swap strategies from the current Architecture and forwards TargetsToAdd,
 * TargetsToRemove and RequiredMoves to it, so callers set Architecture first and then read those
 * lists. windows_all selects the 64-to-any strategy and windows_x64 selects the any-to-64
 * strategy. StringToArchitecture turns a text value into one of these two architectures.
 */
using System.Collections.Generic;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An architecture swapper
    /// </summary>
    public class ArchitectureSwapper : IArchitectureSwapper
    {
        private readonly ISwap64ToAnyStrategy _swap64ToAnyStrategy;
        private readonly ISwapAnyTo64Strategy _swapAnyTo64Strategy;

        /// <summary>
        /// Converts a string to an architecture value
        /// </summary>
        public static PackageArchitecture StringToArchitecture(string architecture)
        {
            // A switch on a string sends null to the default branch instead of throwing.
            switch (architecture)
            {
                case PackageArchitectureValue.X64:
                    return PackageArchitecture.windows_x64;
                case PackageArchitectureValue.All:
                    return PackageArchitecture.windows_all;
                // Any value other than X64, such as an unknown string or null, falls back to
                // windows_all.
                default:
                    return PackageArchitecture.windows_all;
            }
        }

        /// <summary>
        /// Constructs an architecture swapper
        /// </summary>
        public ArchitectureSwapper(ISwap64ToAnyStrategy swap64ToAnyStrategy, ISwapAnyTo64Strategy swapAnyTo64Strategy)
        {
            _swap64ToAnyStrategy = swap64ToAnyStrategy;
            _swapAnyTo64Strategy = swapAnyTo64Strategy;
        }

        /// <inheritdoc />
        public PackageArchitecture Architecture { get; set; }

        /// <inheritdoc />
        public IEnumerable<ITargetRootDirectory> TargetsToAdd => SwapStrategy.TargetsToAdd;

        /// <inheritdoc />
        public IEnumerable<ITargetRootDirectory> TargetsToRemove => SwapStrategy.TargetsToRemove;

        /// <inheritdoc />
        public IEnumerable<IRequiredTargetMove> RequiredMoves => SwapStrategy.RequiredMoves;

        /// <summary>
        /// The strategy is chosen again on every read, so a change to Architecture affects the very
        /// next read of the forwarding properties.
        /// </summary>
        private ISwapStrategy SwapStrategy
        {
            get
            {
                switch (Architecture)
                {
                    case PackageArchitecture.windows_all:
                        {
                            return _swap64ToAnyStrategy;
                        }
                    case PackageArchitecture.windows_x64:
                        {
                            return _swapAnyTo64Strategy;
                        }
                    default:
                        // Any Architecture other than the two handled values yields no strategy.
                        return null;
                }
            }
        }
    }
}
