using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IFileSystemEntry"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "DistributionDirectoryItem")]
    internal class DistributionDirectoryItemDto : DistributionItemDto
    {
    }
}
