/*
 * Pairs an option's definition with its value, plus a predicate that decides which objects the
 * option applies to.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine {
	public interface IConfigurationOption {
		IConfigurationOptionDefinition Definition { get; }
		IConfigurationOptionValue Value { get; }
		bool HasDefaultValues { get; }
		Func<object, bool> AppliesToObject { get; }
	}
}
