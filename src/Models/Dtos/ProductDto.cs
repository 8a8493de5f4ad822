/*
 * Memberless abstract root for the product DTOs. KnownType registers its two subclasses with the
 * serializer.
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "Product")]
    [KnownType(typeof(PackageProductDto))]
    [KnownType(typeof(OnDiskInstallerProductDto))]
    internal abstract class ProductDto
    {}
}
