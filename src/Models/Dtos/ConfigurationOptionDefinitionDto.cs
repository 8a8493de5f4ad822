using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IConfigurationOptionDefinition"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "ConfigurationOptionDefinition")]
    internal class ConfigurationOptionDefinitionDto
    {
        /// <summary>
        /// Gets the name of the key.
        /// </summary>
        [DataMember]
        public virtual string Name { get; private set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        [DataMember]
        public virtual string Description { get; private set; }
    }
}
