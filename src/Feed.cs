/*
 * The base model for a package feed with a name, a URI, enabled and configurable flags, and a set
 * of products. Products sit in a private observable collection that is exposed read-only, so they
 * change only through AddProduct and RemoveProduct. Those two methods also keep each package
 * product's Package.Feeds list in step with this feed. A product is accepted only if its type
 * matches the feed kind and no product already present compares equal or has the same name.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public abstract class Feed : ModelBase, IFeed
    {
        private readonly ISolution solution;
        private string name;
        private string uri;
        private readonly ProductComparer productComparer = new ProductComparer();
        private readonly ObservableCollection<IProduct> products = new ObservableCollection<IProduct>();

        public sealed override string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value?.TrimEnd());
            }
        }

        public string Uri
        {
            get { return uri; }
            set
            {
                SetProperty(ref uri, value?.TrimEnd());
            }
        }

        public bool Enabled { get; set; }
        public bool Configurable { get; set; }
        public ReadOnlyObservableCollection<IProduct> Products { get; }

        public Feed(string name, ISolution solution, IPropertyValidator propertyValidator)
        : base(propertyValidator)
        {
            this.solution = solution;
            RegisterValidationRules();
            Name = name;
            // A read-only wrapper over the private list, so outside code sees the changes but
            // cannot make them.
            Products = new ReadOnlyObservableCollection<IProduct>(products);
        }

        public bool AddProduct(IProduct product)
        {
            // Runs two checks: the comparer test and type check in ValidProduct, then an exact,
            // case-sensitive name match. For example, adding a second product named "A" returns
            // false even when the comparer treats the two as different. ValidProduct can throw for
            // an unknown product type.
            if (ValidProduct(product) && products.All(x => x.Name != product.Name))
            {
                (product as IPackageProduct)?.Package.Feeds.Add(this);
                products.Add(product);
                return true;
            }
            
            return false;
        }

        public bool RemoveProduct(IProduct product)
        {
            // Membership here uses the collection's own Contains, not the product comparer.
            if (Products.Contains(product))
            {
                (product as IPackageProduct)?.Package.Feeds.Remove(this);
                products.Remove(product);
                return true;
            }
            
            return false;
        }

        private bool ValidProduct(IProduct product)
        {
            if (Products.Contains(product, productComparer))
            {
                return false;
            }

            // Installer products fit only installer feeds and local-feed products only local
            // feeds; a mismatch returns false rather than throwing.
            if (product is PackageInstallerPackageProduct || product is OnDiskInstallerProduct)
            {
                return this is IPackageInstaller;
            }

            if (product is LocalFeedProduct)
            {
                return this is ILocalFeed;
            }

            // Any other product type throws instead of being rejected, and AddProduct passes that
            // exception on.
            throw new ArgumentException($"Unknown product type: {product.GetType().ToString()}");
        }

        private void RegisterValidationRules()
        {
            RegisterValidationRule(nameof(Name), value => ValidateUniqueName((string)value));
            RegisterValidationRule(nameof(Name), value => Validators.ValidateAsWindowsFileName((string)value));
            // The URI is checked with the output-directory validator.
            RegisterValidationRule(nameof(Uri), value => Validators.ValidateOutputDirectory((string)value));
        }

        private string ValidateUniqueName(string newName)
        {
            // The names of every other feed in the solution; null when there is no solution or no
            // feed list.
            var otherFeedNames = solution?.Feeds?.Except(new[] { this }).Select(x => x.Name);
            return Validators.ValidateUniqueName(newName, otherFeedNames);
        }
    }
}
