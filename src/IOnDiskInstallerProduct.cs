namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents a superset of the IPackageInstallerProduct Interface with all the fields necessary to construct an installer product.
    /// </summary>
    public interface IOnDiskInstallerProduct : IPackageInstallerProduct
    {
        /// <summary>
        /// A path on disk to where the package lies.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// A short description for an installer.
        /// </summary>
        string ShortDescription { get; }

        /// <summary>
        /// The Major version of the package, used for matching majors.
        /// </summary>
        string MajorVersion { get; }

        /// <summary>
        /// The section of the package.
        /// </summary>
        string Section { get; }
    }
}
