using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A swap 64 to any strategy
    /// </summary>
    public class Swap64ToAnyStrategy : AbstractSwapStrategy, ISwap64ToAnyStrategy
    {
        /// <summary>
        /// Constructs a swap 64 to any strategy
        /// </summary>
        /// <param name="mapper"></param>
        public Swap64ToAnyStrategy(ITargetRootDirectoryMapper mapper) : base(mapper)
        {
        }

        /// <inheritdoc />
        public override IEnumerable<ITargetRootDirectory> TargetsToAdd => Mapper.RootDirectories
            .OfType<IArchitectureSensitive>().Where(rootDirectory =>
                !rootDirectory.IsVisibleOn64Bit && rootDirectory.IsVisibleOnAnyCpu);

        /// <inheritdoc />
        public override IEnumerable<ITargetRootDirectory> TargetsToRemove => Mapper.RootDirectories
            .OfType<IArchitectureSensitive>().Where(rootDirectory =>
                rootDirectory.IsVisibleOn64Bit && !rootDirectory.IsVisibleOnAnyCpu);

        /// <inheritdoc />
        public override IEnumerable<RequiredTargetMove> RequiredMoves => Mapper.RootDirectories.OfType<ICanAdoptTargetChildren>()
            .Where(rootDirectory => rootDirectory.IsVisibleOnAnyCpu && !rootDirectory.TargetAdoptionSource.IsVisibleOnAnyCpu)
            .Select(rootDirectory => new RequiredTargetMove(rootDirectory.TargetAdoptionSource, rootDirectory));
    }
}
