using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing <see cref="ILocalFeed"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "LocalFeed")]
    internal class LocalFeedDto : FeedDto
    {
    }
}
