using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A product in a feed.
    /// </summary>
    public interface IProduct : IModelBase
    {
        /// <summary>
        /// Name of the package for this product.
        /// </summary>
        string PackageName { get; }

        /// <summary>
        /// Version of the package for this product.
        /// </summary>
        string PackageVersion { get; }

        /// <summary>
        /// The architecture for this product.
        /// </summary>
        string Architecture { get; }
    }
}
