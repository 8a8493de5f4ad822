/*
 * Adds an installer description and a certificate-inclusion flag to FeedDto under the contract
 * name "PackageInstaller". The flag is written only when true; the description is written even
 * when null.
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "PackageInstaller")]
    internal class PackageInstallerDto : FeedDto
    {
        [DataMember]
        public virtual string Description { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool IncludeCertificates { get; private set; }
    }
}
