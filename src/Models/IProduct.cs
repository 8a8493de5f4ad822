namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Data container for NI package product elements.
    /// </summary>
    public interface IProduct : IModelBase
    {
        /// <summary>
        /// Identifies the package by name, version and architecture.
        /// </summary>
        string PackageName { get; }

        string PackageVersion { get; }

        string Architecture { get; }
    }
}
