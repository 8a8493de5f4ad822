using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    /// <summary>
    /// DTO representing an <see cref="IDistributionGroup"/>.
    /// </summary>
    [DataContract(IsReference = true, Name = "DistributionGroup")]
    internal class DistributionGroupDto
    {
        /// <summary>
        /// The name of this <see cref="DistributionGroup"/>.
        /// </summary>
        [DataMember]
        public virtual string Name { get; private set; }

        /// <summary>
        /// The path that will be staged for referencing for this <see cref="DistributionGroup"/>.
        /// </summary>
        [DataMember]
        public virtual string StageDirectory { get; private set; }

        /// <summary>
        /// Value that indicates whether prebuild analysis should be enabled. Note that if this is
        /// <c>false</c> that prebuild analysis will not run regardless of whether boolean is set
        /// on project.
        /// </summary>
        [DataMember(EmitDefaultValue=false)]
        public virtual bool PrebuildAnalysisEnabled { get; private set; }

        /// <summary>
        /// The list of distributions in this group.
        /// </summary>
        [DataMember]
        public virtual System.Collections.Generic.IList<DistributionDto> Distributions { get; private set; } = new List<DistributionDto>();
    }
}
