using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{

    /// <summary>
    /// A <see cref="ConfigurationOptionValueDto"/> for configuration options of type <see cref="PredefinedTypes.String"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "StringConfigurationOptionValue")]
    internal class StringConfigurationOptionValueDto : ConfigurationOptionValueDto
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        [DataMember]
        public virtual string Value { get; private set; }
    }
}
