/*
 * Describes a product backed by an installer on disk, serialized under the contract name
 * "OnDiskInstallerProduct" as one of the ProductDto kinds. Path and Name are written even when
 * null. Every other member uses EmitDefaultValue = false, so a null string or a false flag leaves
 * no element and reads back as its default.
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "OnDiskInstallerProduct")]
    internal class OnDiskInstallerProductDto : ProductDto
    {
        [DataMember]
        public virtual string Path { get; private set; }

        [DataMember]
        public virtual string Name { get; private set; }

        /// <summary>
        /// ShortDescription through Section have protected setters, so subclasses can assign them;
        /// the rest use private setters.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ShortDescription { get; protected set; }

        [DataMember(EmitDefaultValue = false)]
        public string MajorVersion { get; protected set; }

        [DataMember(EmitDefaultValue = false)]
        public string PackageName { get; protected set; }

        [DataMember(EmitDefaultValue = false)]
        public string PackageVersion { get; protected set; }

        [DataMember(EmitDefaultValue = false)]
        public string Architecture { get; protected set; }

        [DataMember(EmitDefaultValue = false)]
        public string Section { get; protected set; }

        /// <summary>
        /// The three flags below are written only when true.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool Preselect { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool CheckBoxDisabled { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool ForceVersion { get; private set; }
    }
}
