namespace NationalInstruments.PackageBuilder.Engine
{
    using System.Collections.Generic;

    /// <summary>
    /// An interface for objects that hold null (transient) dependencies.
    /// </summary>
    public interface ITransientDependenciesContainer
    {
        /// <summary>
        /// A set, so an equal dependency is held only once.
        /// </summary>
        ISet<ITransientDependency> TransientDependencies { get; }
    }
}
