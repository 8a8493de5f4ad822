using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An abstract swap strategy
    /// </summary>
    public abstract class AbstractSwapStrategy : ISwapStrategy
    {
        /// <summary>
        /// Constructs an abstract swap strategy
        /// </summary>
        /// <param name="mapper"></param>
        protected AbstractSwapStrategy(ITargetRootDirectoryMapper mapper)
        {
            // Derived strategies query the mapper's root directories on each access, so results
            // follow the mapper's current state.
            Mapper = mapper;
        }

        /// <summary>
        /// A mapper
        /// </summary>
        protected ITargetRootDirectoryMapper Mapper { get; }

        /// <inheritdoc />
        public abstract IEnumerable<ITargetRootDirectory> TargetsToAdd { get; }

        /// <inheritdoc />
        public abstract IEnumerable<ITargetRootDirectory> TargetsToRemove { get; }

        /// <inheritdoc />
        public abstract IEnumerable<RequiredTargetMove> RequiredMoves { get; }
    }
}
