using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{

    /// <summary>
    /// DTO representing the <see cref="IBuildStatus"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "BuildStatus")]
    internal class BuildStatusDto
    {
        /// <summary>
        /// Value of the <see cref="IBuildStatus.BuildEverSuccessful"/>.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool BuildEverSuccessful { get; set; }

        /// <summary>
        /// Value of the <see cref="IBuildStatus.FileName"/>.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string FileName { get; set; }

        /// <summary>
        /// Value of the <see cref="IBuildStatus.Version"/>.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Version { get; set; }
    }
}
