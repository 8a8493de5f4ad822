namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A product in a feed that is backed by a package of the solution.
    /// </summary>
    public interface IPackageProduct : IProduct
    {
        /// <summary>
        /// The package this product refers to.
        /// </summary>
        IPackage Package { get; set; }

        /// <summary>
        /// A flag to specify whether relations that are not required are included as well.
        /// </summary>
        bool IncludeNonRequiredRelations { get; set; }
    }
}
