using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing <see cref="IDistributionShortcutItem"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "DistributionShortcutItem")]
    internal class DistributionShortcutItemDto : DistributionItemDto
    {
        /// <summary>
        /// The target.
        /// </summary>
        [DataMember]
        public virtual DistributionItemDto Target { get; private set; }
    }
}
