/*
 * A package-backed product with no members of its own; Feed adds it only to feeds that implement
 * ILocalFeed.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
	internal class LocalFeedProduct : PackageProduct, ILocalFeedProduct
	{
		public LocalFeedProduct(IPackage package, IPropertyValidator propertyValidator) : base(package, propertyValidator)
		{
		}
	}
}
