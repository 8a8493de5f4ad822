using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// A <see cref="ConfigurationOptionValueDto"/> for configuration options of type <see cref="PredefinedTypes.Custom"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "CustomConfigurationOptionValue")]
    public abstract class CustomConfigurationOptionValueDto : ConfigurationOptionValueDto
    {

    }
}
