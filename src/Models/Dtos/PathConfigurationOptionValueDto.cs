using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// A <see cref="ConfigurationOptionValueDto"/> for configuration options of type <see cref="PredefinedTypes.ClrPath"/> or <see cref="PredefinedTypes.Path"/>
    /// </summary>
    [DataContract(IsReference = true, Name = "PathConfigurationOptionValue")]
    internal class PathConfigurationOptionValueDto : ConfigurationOptionValueDto
    {
        /// <summary>
        /// Gets the relative path of the file or folder on the source machine.
        /// </summary>
        /// <value>The relative path.</value>
        [DataMember]
        public virtual string RelativePath { get; private set; }

        /// <summary>
        /// Gets the absolute path of the file or folder on the source machine.
        /// </summary>
        /// <value>The absolute path.</value>
        public virtual string AbsolutePath { get; private set; }
    }
}
