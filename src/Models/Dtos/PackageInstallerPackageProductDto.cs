/*
 * Adds the Preselect, CheckBoxDisabled and ForceVersion flags to PackageProductDto under the
 * contract name "PackageInstallerPackageProduct". Each flag is written only when true and reads
 * back as false when absent.
 */
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine.Models.Dtos
{
    [DataContract(IsReference=true, Name = "PackageInstallerPackageProduct")]
    internal class PackageInstallerPackageProductDto : PackageProductDto
    {
        [DataMember(EmitDefaultValue = false)]
        public virtual bool Preselect { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool CheckBoxDisabled { get; private set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool ForceVersion { get; private set; }
    }
}
