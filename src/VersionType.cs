/*
 * Selects between the AutoUpdate and Custom version kinds used by
 * IPackageRelationship.VersionType. Each member's Display name and description come from
 * PublicStrings constants.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine
{
    public enum VersionType
    {
        [Display(Name = PublicStrings.VersionAutoUpdate, Description = PublicStrings.VersionAutoUpdateDescription)]
        AutoUpdate,

        [Display(Name = PublicStrings.VersionCustom, Description = PublicStrings.VersionCustomDescription)]
        Custom
    }
}
