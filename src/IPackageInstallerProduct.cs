namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Describes a Product used in the Package Installer
    /// </summary>
    public interface IPackageInstallerProduct : IProduct
    {
        /// <summary>
        /// A flag used in the package installer to specify whether a product is checked or not.
        /// It is really only useful for the initial state of the packages.  
        /// Listen to the event to determine when a user changes the check state.
        /// </summary>
        bool Preselect { get; set; }

        /// <summary>
        /// A flag to specify that this package is disabled for modification
        /// </summary>
        bool CheckBoxDisabled { get; set; }

        /// <summary>
        /// A flag to specify that this package's version is forced to one particular version regardless of the installed feed.
        /// </summary>
        bool ForceVersion { get; set; }
    }
}
