/*
 * Enumerates the auto-increment choices for a version number; None is zero, so it is the default.
 */
namespace NationalInstruments.PackageBuilder.Engine {
	public enum AutoIncrementVersionNumber {
		None = 0,
		Update,
		Build
	}
}
