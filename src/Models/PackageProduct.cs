/*
 * Makes a product mirror a package. Name, PackageName, PackageVersion and Architecture are read
 * from the current Package. The package's change notifications are relayed as this product's own,
 * with DisplayName mapped to Name and Version mapped to PackageVersion. Setting Package moves the
 * subscription to the new package and reports all four properties as changed.
 */
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
	internal abstract class PackageProduct : Product, IPackageProduct
	{
		private IPackage _package;

		protected PackageProduct(IPackage package, IPropertyValidator propertyValidator) : base(propertyValidator)
		{
			Package = package;
		}

		public sealed override string Name
		{
			// The getters dereference the package, so Package must be set before any of these
			// properties is read.
			get => _package.DisplayName;
			set => base.Name = value;
		}
		public sealed override string PackageName
		{
			get => _package.PackageName;
			protected set => base.PackageName = value;
		}
		public sealed override string PackageVersion
		{
			get => _package.Version;
			protected set => base.PackageVersion = value;
		}
		public sealed override string Architecture
		{
			get => _package.Architecture;
			protected set => base.Architecture = value;
		}

		public bool IncludeNonRequiredRelations { get; set; }

		public IPackage Package
		{
			get => _package;
			set
			{
				if (_package != null)
				{
					// The old package's handler is removed first, so changes from a package no
					// longer in use are not relayed.
					PropertyChangedEventManager.RemoveHandler(_package, PackagePropertyChanged, string.Empty);
				}
				SetProperty(ref _package, value);
				// A weak event subscription, so this product does not keep the package alive through
				// its handler. It follows the package, so only the current one's changes are relayed.
				PropertyChangedEventManager.AddHandler(_package, PackagePropertyChanged, string.Empty);
				// These are raised after the swap, because each getter now reads from the new
				// package.
				OnPropertyChanged(nameof(Name));
				OnPropertyChanged(nameof(PackageName));
				OnPropertyChanged(nameof(PackageVersion));
				OnPropertyChanged(nameof(Architecture));
			}
		}

		private void PackagePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(IPackage.DisplayName):
					OnPropertyChanged(nameof(Name));
					break;
				case nameof(IPackage.Version):
					OnPropertyChanged(nameof(PackageVersion));
					break;
				default:
					// Other names, such as PackageName and Architecture, pass through unchanged
					// because the product's properties share those names.
					OnPropertyChanged(e.PropertyName);
					break;
			}
		}
	}
}
