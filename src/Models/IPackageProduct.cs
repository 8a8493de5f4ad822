/*
 * Product backed by a package model, with a flag for including non-required relations; subtypes
 * cover local feeds and installers, the latter adding selection flags.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IPackageProduct : IProduct
    {
        IPackage Package { get; set; }
        bool IncludeNonRequiredRelations { get; set; }
    }

    public interface ILocalFeedProduct : IPackageProduct
    {
    }

    public interface IPackageInstallerPackageProduct : IPackageProduct
    {
        bool Preselect { get; set; }

        bool CheckBoxDisabled { get; set; }

        bool ForceVersion { get; set; }
    }
}
