/*
 * A configuration option value that holds a boolean, readable and writable through Value.
 */
namespace NationalInstruments.PackageBuilder.Engine {
	public interface IBooleanConfigurationOptionValue : IConfigurationOptionValue {
		bool Value { get; set; }
	}
}
