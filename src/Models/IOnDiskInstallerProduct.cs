/*
 * Installer product with read-only path, short description, major version and section strings.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IOnDiskInstallerProduct : IPackageInstallerProduct
    {
        string Path { get; }
        string ShortDescription { get; }
        string MajorVersion { get; }
        string Section { get; }
    }
}
