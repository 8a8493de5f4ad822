using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// How a relationship version is chosen.
    /// </summary>
    public enum VersionType
    {
        [Display(Name ="Auto-update", Description = "The version will update to match the last built version")]
        AutoUpdate,
        [Display(Name = "Custom", Description = "Specify a specific version")]
        Custom,
        SyncWithPackage = AutoUpdate
    }
}
