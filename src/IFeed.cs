using System;
using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A package source located by Uri, which may be a local path, a network location or an HTTP
    /// address. Products is read-only, so change it only through AddProduct and RemoveProduct and
    /// check their result: false means the collection was left unchanged. IPackageInstaller builds
    /// an installer description on top of this.
    /// </summary>
    public interface IFeed : IModelBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IFeed" /> is enabled or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IFeed"/> is configurable or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if configurable; otherwise, <c>false</c>.
        /// </value>
        bool Configurable { get; set; }

        /// <summary>
        /// Gets or sets the URI of the <see cref="IFeed"/>, this can be a local/absolute path,
        /// network location or HTTP location.
        /// </summary>
        /// <value>
        /// The URI of the <see cref="IFeed"/>.
        /// </value>
        string Uri { get; set; }

        /// <summary>
        /// Gets the products available in this Feed.
        /// </summary>
        /// <value>
        /// The products available in this Feed.
        /// </value>
        ReadOnlyObservableCollection<IProduct> Products { get; }

        /// <summary>
        /// Adds a product to this feed.
        /// </summary>
        /// <param name="product">The product to add.</param>
        /// <returns>True if the addition was successful, false otherwise.</returns>
        bool AddProduct(IProduct product);

        /// <summary>
        /// Removes a product from this feed.
        /// </summary>
        /// <param name="product">The product to remove.</param>
        /// <returns>True if the removal was successful, false otherwise.</returns>
        bool RemoveProduct(IProduct product);

    }
}
