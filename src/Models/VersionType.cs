/*
 * How a relationship's version is set; SyncWithPackage is an alias assigned AutoUpdate's value, so
 * both names denote the same value.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum VersionType
    {
        [Display(Name = PublicStrings.VersionAutoUpdate, Description = PublicStrings.VersionAutoUpdateDescription)]
        AutoUpdate,
        [Display(Name = PublicStrings.VersionCustom, Description = PublicStrings.VersionCustomDescription)]
        Custom,
        SyncWithPackage = AutoUpdate
    }
}
