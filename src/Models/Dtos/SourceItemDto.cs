/*
 * Describes one source item by relative path, with its dependent items nested as further
 * SourceItemDto objects. IsReference = true writes an item shared by several parents once and
 * refers to it everywhere else.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference = true, Name = "SourceItem")]
    internal class SourceItemDto
    {
        [DataMember(Order = 0)]
        public virtual string RelativePath { get; private set; }
        [DataMember(Order = 1)]
        public virtual IList<SourceItemDto> DependentItems { get; private set; }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public virtual bool IsVirtual { get; private set; }

        /// <summary>
        /// This member has no Order, so DataContractSerializer writes it before all the ordered
        /// members, ahead of RelativePath.
        /// </summary>
        [DataMember]
        public ICollection<ConfigurationOptionDto> PluginConfigurationOptions { get; private set; }

        [DataMember(Order = 3)]
        public virtual bool IsDiscoverable { get; private set; }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public virtual bool IsProxyForParentDirectory { get; private set; }
    }
}
