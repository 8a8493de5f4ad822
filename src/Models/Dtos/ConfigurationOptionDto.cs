using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IConfigurationOption"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "ConfigurationOption")]
    internal class ConfigurationOptionDto
    {
        /// <summary>
        /// Gets the definition.
        /// </summary>
        [DataMember]
        public virtual ConfigurationOptionDefinitionDto Definition { get; private set; }
        
        /// <summary>
        /// Gets the value.
        /// </summary>
        [DataMember]
        public virtual ConfigurationOptionValueDto Value { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this Configuration Option has keys that use default values.
        /// </summary>
        [DataMember]
        public virtual bool HasDefaultValues { get; private set; }

    }
}
