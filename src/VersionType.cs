using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// AutoUpdate is the default value; a relationship's Version only matters when Custom.
    /// </summary>
    public enum VersionType
    {
        [Display(Name = "Auto-update", Description = "The version will update to match the last built version")]
        AutoUpdate,

        [Display(Name = "Custom", Description = "Specify a specific version")]
        Custom
    }
}
