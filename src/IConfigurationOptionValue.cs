/*
 * Untyped get and set access to an option value, with Clone returning a separate value instance.
 */
namespace NationalInstruments.PackageBuilder.Engine {
	public interface IConfigurationOptionValue {
		IConfigurationOptionValue Clone ();
		object GetValue ();
		void SetValue (object value);
	}
}
