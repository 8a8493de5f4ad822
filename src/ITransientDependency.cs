namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An interface that represents a null (transient) dependency.
    /// </summary>
    public interface ITransientDependency : ITransientDependenciesContainer
    {
        /// <summary>
        /// Path this dependency came from; it may nest further transient dependencies.
        /// </summary>
        string SourcePath { get; }
    }
}
