using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{

    /// <summary>
    /// DTO representing <see cref="ILocalFeedProduct"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "LocalFeedProduct")]
    internal class LocalFeedProductDto : PackageProductDto
    {
    }
}
