/*
 * Buildable feed with an enabled flag, an output directory and a read-only product collection that
 * changes only through AddProduct and RemoveProduct, which return a bool; local and SystemLink
 * feeds are marker subtypes.
 */
using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IFeed : IBuildableBase
    {
        bool Enabled { get; set; }
        /// <summary>
        /// When true, hides the feed from the user interface
        /// </summary>
        bool Configurable { get; set; }
        string OutputDirectory { get; set; }
        ReadOnlyObservableCollection<IProduct> Products { get; }
        bool AddProduct(IProduct product);
        bool RemoveProduct(IProduct product);
    }

    public interface ILocalFeed : IFeed
    {
    }

    public interface ISystemLinkFeed : IFeed
    {
    }
}
