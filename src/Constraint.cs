/*
 * Enumerates version comparison operators. Each Display attribute supplies the symbol shown as the
 * name and a text description; NotSet uses the any-version string for both.
 */
using System.ComponentModel.DataAnnotations;

namespace NationalInstruments.PackageBuilder.Engine {
	public enum Constraint {
		[Display(Name = PublicStrings.AnyVersion, Description = PublicStrings.AnyVersion)]
		NotSet,
		[Display(Name = @">", Description = "Strictly Later")]
		StrictlyLater,
		[Display(Name = @">=", Description = "Later or Equal")]
		LaterOrEqual,
		[Display(Name = @"=", Description = "Equal")]
		Equal,
		[Display(Name = @"<=", Description = "Earlier or Equal")]
		EarlierOrEqual,
		[Display(Name = @"<", Description = "Strictly Earlier")]
		StrictlyEarlier,
	}
}
