using System;
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{

    /// <summary>
    /// DTO representing <see cref="IDistributionFileItem"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "DistributionFileItem")]
    internal class DistributionFileItemDto : DistributionItemDto
    {
        /// <summary>
        /// True if a program item should be created.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool CreateProgramItem { get; private set; }

        /// <summary>
        /// If true, then the .dll will be installed as an activeX server.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool ActiveXServer { get; private set; }

        /// <summary>
        /// If true, then the file will be installed to the GAC.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool InstallToGac { get; private set; }

        /// <summary>
        /// If true, then the file will be included in the staging folder.
        /// </summary>
        [DataMember]
        public virtual Nullable<bool> ProcessDuringStaging { get; private set; }

        /// <summary>
        /// Gets the configuration options for the distribution item.
        /// </summary>
        [DataMember]
        public virtual System.Collections.Generic.ICollection<ConfigurationOptionDto> PluginConfigurationOptions { get;private set; }

        /// <summary>
        /// Runs after all members are read. An absent element also leaves the value null, so after
        /// loading ProcessDuringStaging is never null and a later save writes true.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // Handle opening old OBNENO which set ProcessDuringStaging to null
            if (!ProcessDuringStaging.HasValue)
            {
                ProcessDuringStaging = true;
            }
        }
    }
}
