/*
 * Version comparison operators for package relationships; each member's Display attribute supplies
 * the symbol shown and a wording, while NotSet uses the shared any-version string for both.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum Constraint
    {
        [Display(Name = PublicStrings.AnyVersion, Description = PublicStrings.AnyVersion)]
        NotSet,

        [Display(Name = ">", Description = "Strictly Later")]
        StrictlyLater,

        [Display(Name = ">=", Description = "Later or Equal")]
        LaterOrEqual,

        [Display(Name = "=", Description = "Equal")]
        Equal,

        [Display(Name = "<=", Description = "Earlier or Equal")]
        EarlierOrEqual,

        [Display(Name = "<", Description = "Strictly Earlier")]
        StrictlyEarlier
    }
}
