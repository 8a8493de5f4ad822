/*
 * A package-backed product for use in an installer, with Preselect on by default; Feed accepts it
 * only on feeds that implement IPackageInstaller.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
	internal class PackageInstallerPackageProduct : PackageProduct, IPackageInstallerPackageProduct
	{
		public bool Preselect { get; set; } = true;

		public PackageInstallerPackageProduct(IPackage package, IPropertyValidator propertyValidator) : base(package, propertyValidator)
		{
		}

		public bool CheckBoxDisabled { get; set; }

		public bool ForceVersion { get; set; }
	}
}
