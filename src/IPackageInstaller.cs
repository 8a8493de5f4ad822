using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Describes a Package Installer Descriptor
    /// </summary>
    public interface IPackageInstaller : IFeed
    {
        /// <summary>
        /// A <see cref="string"/> description of the instruments installed by the installer.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// A flag to specify if certificates should be included in the installer configuration.
        /// </summary>
        bool IncludeCertificates { get; set; }
    }
}
