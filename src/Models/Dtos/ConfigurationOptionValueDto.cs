using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IConfigurationOptionValue"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "ConfigurationOptionValue")]
    [KnownType(typeof(BooleanConfigurationOptionValueDto))]
    [KnownType(typeof(StringConfigurationOptionValueDto))]
    [KnownType(typeof(PathConfigurationOptionValueDto))]
    [KnownType(typeof(DialogConfigurationOptionValuesDto))]
    [KnownType(typeof(CustomConfigurationOptionValueDto))]
    public abstract class ConfigurationOptionValueDto
    {
    }
}
