using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IDistributionItem"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "DistributionItem")]
    [KnownType(typeof(DistributionDirectoryItemDto))]
    [KnownType(typeof(DistributionFileItemDto))]
    [KnownType(typeof(DistributionShortcutItemDto))]
    internal abstract class DistributionItemDto
    {
        #region Properties

        /// <summary>
        /// The containing name.
        /// </summary>
        [DataMember]
        public virtual string Name { get; private set; }

        /// <summary>
        /// The path relative to the under the distribution output directory.
        /// </summary>
        [DataMember]
        public virtual string DestinationRelativePath { get; private set; }

        /// <summary>
        /// The source item being distributed.
        /// </summary>
        [DataMember]
        public virtual SourceItemDto SourceItem { get; private set; }

        #endregion Properties
    }
}
