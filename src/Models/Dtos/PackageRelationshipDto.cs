/*
 * Describes one relationship from a package to another package by name, version, version type,
 * relation and constraint. It is serialized under the contract name "PackageRelationship", and
 * every data member is written even when it holds a default value.
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "PackageRelationship")]
    internal class PackageRelationshipDto
    {
        /// <summary>
        /// Package has no DataMember, so it is neither written nor read back. That is why
        /// SolutionDto reaches it through ?. when walking relationships.
        /// </summary>
        public virtual PackageDto Package { get; private set; }

        [DataMember]
        public virtual VersionType VersionType { get; private set; }

        [DataMember]
        public virtual string Version { get; private set; }

        [DataMember]
        public virtual string DisplayName { get; private set; }

        [DataMember]
        public virtual string PackageName { get; private set; }

        [DataMember]
        public virtual Relation Relation { get; private set; }

        [DataMember]
        public virtual Constraint Constraint { get; private set; }
    }
}
