/*
 * Three severity levels; Error comes first, so it is the zero default.
 */
namespace NationalInstruments.PackageBuilder.Engine {
	public enum ErrorSeverity {
		Error, 
		Warning,
		Info
	}
}
