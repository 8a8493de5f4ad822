/*
 * Pairs an option's definition with its value, plus a predicate telling which objects it applies
 * to.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IConfigurationOption
    {
        IConfigurationOptionDefinition Definition { get; }

        IConfigurationOptionValue Value { get; }

        bool HasDefaultValues { get; }

        Func<object, bool> AppliesToObject { get; }
    }
}
