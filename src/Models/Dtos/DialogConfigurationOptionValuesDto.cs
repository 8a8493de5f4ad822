using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// A <see cref="ConfigurationOptionValueDto"/> for configuration options of type <see cref="PredefinedTypes.Dialog()"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "DialogConfigurationOptionValue")]
    internal class DialogConfigurationOptionValuesDto : ConfigurationOptionValueDto
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        [DataMember]
        public virtual IList<ConfigurationOptionValueDto> Values { get; private set; } = new List<ConfigurationOptionValueDto>();
    }
}
