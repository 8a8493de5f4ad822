using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// Default <see cref="ConfigurationOptionValueDto"/> used when some plug-ins does not store any values. 
    /// Forces plug-ins to release lock over environment configuration.
    /// </summary>
    [DataContract(IsReference = true, Name = "PlaceholderConfigurationOptionValue")]
    internal sealed class PlaceholderConfigurationOptionValueDto : ConfigurationOptionValueDto
    {
    }
}
