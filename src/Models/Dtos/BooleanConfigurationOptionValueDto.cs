using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{

    /// <summary>
    /// A <see cref="ConfigurationOptionValueDto"/> for configuration options of type <see cref="PredefinedTypes.Boolean"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "BooleanConfigurationOptionValue")]
    internal class BooleanConfigurationOptionValueDto : ConfigurationOptionValueDto
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether this <see cref="BooleanConfigurationOptionValueDto"/> is checked.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool Value { get; private set; }
        #endregion Properties
    }
}
