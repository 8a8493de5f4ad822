using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A swap any to 64 strategy
    /// </summary>
    public class SwapAnyTo64Strategy : AbstractSwapStrategy, ISwapAnyTo64Strategy
    {
        /// <summary>
        /// Constructs a swap any to 64 strategy
        /// </summary>
        /// <param name="mapper"></param>
        public SwapAnyTo64Strategy(ITargetRootDirectoryMapper mapper) : base(mapper)
        {
        }

        /// <inheritdoc />
        public override IEnumerable<ITargetRootDirectory> TargetsToAdd => Mapper.RootDirectories
            .OfType<IArchitectureSensitive>().Where(rootDirectory =>
                !rootDirectory.IsVisibleOnAnyCpu && rootDirectory.IsVisibleOn64Bit);

        /// <inheritdoc />
        public override IEnumerable<ITargetRootDirectory> TargetsToRemove =>
            Mapper.RootDirectories.OfType<IArchitectureSensitive>().Where(rootDirectory => !rootDirectory.IsVisibleOn64Bit);

        /// <inheritdoc />
        public override IEnumerable<RequiredTargetMove> RequiredMoves => Mapper.RootDirectories.OfType<ICanAdoptTargetChildren>()
            .Where(rootDirectory => rootDirectory.IsVisibleOn64Bit && !rootDirectory.TargetAdoptionSource.IsVisibleOn64Bit)
            .Select(rootDirectory => new RequiredTargetMove(rootDirectory.TargetAdoptionSource, rootDirectory));
    }
}
