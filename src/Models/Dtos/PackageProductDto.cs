/*
 * Abstract product that wraps one PackageDto. Its KnownType attributes let the serializer handle
 * its two listed subclasses. Package is always written; IncludeNonRequiredRelations is omitted
 * when false.
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "PackageProduct")]
    [KnownType(typeof(LocalFeedProductDto))]
    [KnownType(typeof(PackageInstallerPackageProductDto))]
    internal abstract class PackageProductDto : ProductDto
    {
        [DataMember]
        public virtual PackageDto Package { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool IncludeNonRequiredRelations { get; private set; }
    }
}
