using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{

    /// <summary>
    /// DTO representing an <see cref="IFeed"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "Feed")]
    [KnownType(typeof(LocalFeedDto))]
    [KnownType(typeof(PackageInstallerDto))]
    internal abstract class FeedDto
    {
        #region Properties
        /// <summary>
        /// Gets the name of the Feed.
        /// </summary>
        [DataMember]
        public virtual string Name { get; private set; }

        /// <summary>
        /// Gets a value that indicates whether the feed is enabled.
        /// </summary>

        [DataMember]
        public virtual bool Enabled { get; private set; }

        /// <summary>
        /// Gets a value that indicates whether the feed is configurable.
        /// </summary>
        [DataMember]
        public virtual bool Configurable { get; private set; }

        /// <summary>
        /// Gets the feed's URI
        /// </summary>
        [DataMember]
        public virtual string Uri { get; private set; }

        /// <summary>
        /// Gets a list of products offered by this feed.
        /// </summary>
        [DataMember]
        public virtual IList<ProductDto> Products { get; private set; }

        #endregion
    }
}
