/*
 * Describes a configuration option by its source, name and description, all read-only.
 */
namespace NationalInstruments.PackageBuilder.Engine {
	public interface IConfigurationOptionDefinition {
		string Source { get; }
		string Name { get; }
		string Description { get; }
	}
}
