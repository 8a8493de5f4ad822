/*
 * Installer product with flags for preselection, a disabled checkbox and forced version.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IPackageInstallerProduct : IProduct
    {
        bool Preselect { get; set; }
        bool CheckBoxDisabled { get; set; }
        bool ForceVersion { get; set; }
    }
}
