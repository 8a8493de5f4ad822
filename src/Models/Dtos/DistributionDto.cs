using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IDistribution"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "Distribution")]
    [KnownType(typeof(PackageDto))]
    [KnownType(typeof(SourceDistributionDto))]
    internal abstract class DistributionDto
    {
        /// <summary>
        /// The name of this distribution.
        /// </summary>
        [DataMember]
        public virtual string Name { get; private set; }

        /// <summary>
        /// The output directory (relative to the build specification) for the distribution.
        /// </summary>
        [DataMember]
        public virtual string OutputDirectory { get; private set; }

        /// <summary>
        /// True if prebuild analysis is enabled, otherwise false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool PrebuildAnalysisEnabled { get; private set; }

        /// <summary>
        /// Gets the distribution items contained in this Distribution.
        /// </summary>
        [DataMember]
        public virtual IList<DistributionItemDto> DistributionItems { get; private set; }

        /// <summary>
        /// Gets the configuration options for the plugin active during the discover dependencies step of the build.
        /// </summary>
        [DataMember]
        public virtual System.Collections.Generic.ICollection<ConfigurationOptionDto> PluginConfigurationOptions { get; private set; }
    }
}
