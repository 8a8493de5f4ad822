/*
 * Carries a package's settings and metadata for DataContract serialization under the contract name
 * "Package", as a kind of DistributionDto. IsReference = true lets a package reached from several
 * places, such as several PackageProductDto.Package members, be written once and then referred to,
 * so it reads back as one shared instance. No member sets Order, so DataContractSerializer writes
 * inherited members first and then these in alphabetical order of name.
 */
using System;
using System.Collections.Generic;

using NationalInstruments.PackageManagement.Core;
using NationalInstruments.PackageManagement.Deployment;
using System.Runtime.Serialization;


namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "Package")]
    internal class PackageDto : DistributionDto
    {
        /// <summary>
        /// With EmitDefaultValue = false, a false flag or a null value is not written and reads
        /// back as false or null. This holds for every member here except BuildStatus.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool UserVisible { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string PackageName { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Source { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Version { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Section { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Architecture { get; private set; }

        /// <summary>
        /// SolutionDto walks these relationships, through each relationship's Package, to get the
        /// tree height it sorts packages by when writing. A null list leaves no element.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual IList<PackageRelationshipDto> PackageRelationships { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual NIPkgPlugin Plugin { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string FileName { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Tags { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool RequiresImmediateReboot { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool StoreProduct { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool LegacyProduct { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool Runtime { get; private set; }

        /// <summary>
        /// This is the only member here with a public setter, so code outside the class can replace
        /// the whole list.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual IList<CustomExecuteDto> CustomExecutes { get; set; }

        [DataMember(EmitDefaultValue = false) ]
        public virtual string DisplayName { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string DisplayVersion { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Synopsis { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Description { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Homepage { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Maintainer { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual IList<string> Messages { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string ReleaseNotes { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string ProductName { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string CompanyName { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string LicenseFile { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string MaintainerEmail { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string MaintainerName { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string ReadMeTextFile { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual AutoIncrementVersionNumber AutoIncrementVersion { get; private set; }

        /// <summary>
        /// BuildStatus has no EmitDefaultValue = false, so a null status is still written, as an
        /// explicit nil element.
        /// </summary>
        [DataMember]
        public virtual BuildStatusDto BuildStatus { get; private set; }
    }
}
