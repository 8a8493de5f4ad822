/*
 * Base for products held by feeds. Its properties are plain stored values; package-backed
 * subclasses override them to read from their package instead.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
	internal abstract class Product : ModelBase, IProduct
	{
		protected Product(IPropertyValidator propertyValidator) : base(propertyValidator)
		{
		}
		
		public override string Name { get; set;  }
		public virtual string PackageName { get; protected set; }
		public virtual string PackageVersion { get; protected set; }
		public virtual string Architecture { get; protected set; }
	}
}
