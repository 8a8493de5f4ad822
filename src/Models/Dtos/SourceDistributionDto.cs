/*
 * Adds nothing to DistributionDto; it only gives source distributions their own contract name,
 * "SourceDistribution".
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "SourceDistribution")]
    internal class SourceDistributionDto : DistributionDto
    {}
}
