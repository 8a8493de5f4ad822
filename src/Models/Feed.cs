/*
 * Keeps a named feed's output directory and the products assigned to it. A product is accepted
 * only when no equal one is already present and the feed's kind fits the product's kind. Adding or
 * removing a package-backed product also adds or removes this feed in that package's Feeds list,
 * so both sides stay in step. Name and OutputDirectory are trimmed when set. When the solution has
 * a save location, the output directory is also passed through a relative-path conversion against
 * the solution file's folder. The constructor registers the validation rules before the first Name
 * is assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
	public abstract class Feed : ModelBase, IFeed
	{
		/// <summary>
		/// Decides duplicates only in ValidProduct; RemoveProduct looks products up with default
		/// equality instead.
		/// </summary>
		private readonly IEqualityComparer<IProduct> _productComparer;
		private readonly ISolution _solution;
		private string _name;
		private string _outputDirectory;
		private readonly ObservableCollection<IProduct> _products = new ObservableCollection<IProduct>();

		public sealed override string Name
		{
			get => _name;
			set => SetProperty(ref _name, value?.Trim());
		}

		public string OutputDirectory
		{
			get => _outputDirectory;
			set
			{
				var outputDirectory = value?.Trim();
				var solutionFile = _solution?.SaveLocation;
				if (!string.IsNullOrEmpty(solutionFile))
				{
					// Without a saved solution, the trimmed value is stored exactly as given.
					outputDirectory = NiLongPath.GetDirectoryName(solutionFile).TryGetRelativePath(outputDirectory);
				}
				SetProperty(ref _outputDirectory, outputDirectory);
			}
		}
		
		public bool Enabled {get; set;}
		public bool Configurable {get; set;}

		public ReadOnlyObservableCollection<IProduct> Products { get; }

		protected Feed(string name, ISolution solution, IPropertyValidator propertyValidator,
			IEqualityComparer<IProduct> productComparer) : base(propertyValidator)
		{
			_solution = solution;
			_productComparer = productComparer;
			RegisterValidationRules();
			Name = name;
			Products = new ReadOnlyObservableCollection<IProduct>(_products);
		}

		public bool AddProduct(IProduct product)
		{
			// ValidProduct throws ArgumentException for a product type it does not handle, so
			// callers get an exception rather than false in that case.
			if (ValidProduct(product))
			{
				(product as IPackageProduct)?.Package.Feeds.Add(this);
				_products.Add(product);
				return true;
			}

			return false;
		}

		public bool RemoveProduct(IProduct product)
		{
			if (!Products.Contains(product))
			{
				return false;
			}
			(product as IPackageProduct)?.Package.Feeds.Remove(this);
			_products.Remove(product);
			return true;
		}

		private bool ValidProduct(IProduct product)
		{
			if (Products.Contains(product, _productComparer))
			{
				return false;
			}
			
			if (product is PackageInstallerPackageProduct || product is OnDiskInstallerProduct)
			{
				return this is IPackageInstaller; //only Core feeds can be used as PIs
			}

			if (product is LocalFeedProduct)
			{
				return this is ILocalFeed; //only LocalRepository feeds can be used as LocalFeeds
			}

			throw new System.ArgumentException($"Unknown product type: {product.GetType()}");
		}

		private void RegisterValidationRules()
		{
			RegisterValidationRule(nameof(Name), value => ValidateUniqueName((string) value));
			RegisterValidationRule(nameof(Name), value => ((string) value).ValidateAsWindowsFileName());
			RegisterValidationRule(nameof(OutputDirectory), value => ((string) value).ValidateOutputDirectory());
		}

		private string ValidateUniqueName(string newName)
		{
			// Excluding this feed lets it keep its current name; with no solution, the list of
			// other names is null.
			var otherNames = _solution?.Feeds?.Except(new[] {this}).Select(x => x.Name);
			return Validators.ValidateUniqueName(newName, otherNames);
		}
	}
}
