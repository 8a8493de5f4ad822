/*
 * Pairs an option definition with a live value and a snapshot of that value taken at construction,
 * so HasDefaultValues reports whether the value has drifted from its start. The two-argument
 * constructor leaves the AppliesToObject predicate null. The copy constructor gives the copy its
 * own value object but shares the definition, snapshot and predicate with the source.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <inheritdoc />
    public class ConfigurationOption : IConfigurationOption
    {
        /// <inheritdoc />
        public IConfigurationOptionDefinition Definition { get; }

        private IConfigurationOptionValue DefaultValue { get; }

        /// <inheritdoc />
        public IConfigurationOptionValue Value { get; }

        /// <inheritdoc />
        public bool HasDefaultValues => Value.Equals(DefaultValue);

        /// <inheritdoc />
        public Func<object, bool> AppliesToObject { get; }

        /// <inheritdoc />
        public ConfigurationOption(IConfigurationOptionDefinition definition,
            IConfigurationOptionValue value) : this(definition, value, null)
        {
        }

        /// <inheritdoc />
        public ConfigurationOption(IConfigurationOptionDefinition definition,
             IConfigurationOptionValue value,
            Func<object, bool> appliesToObject)
        {
            Definition = definition;
            Value = value;
            // Cloning keeps the snapshot separate from Value, so a later SetValue on Value makes
            // HasDefaultValues false.
            DefaultValue = value.Clone();
            AppliesToObject = appliesToObject;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public ConfigurationOption(IConfigurationOption o)
        {
            // Only ConfigurationOption is supported here. Any other implementation makes other null
            // and throws on the next line.
            var other = o as ConfigurationOption;
            Definition = other.Definition;
            // Cloned so that edits to the copy's value leave the source option untouched.
            Value = other.Value.Clone();
            DefaultValue = other.DefaultValue;
            AppliesToObject = other.AppliesToObject;
        }
    }
}
