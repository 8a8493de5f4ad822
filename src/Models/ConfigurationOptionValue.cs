/*
 * Gives every option value type equality and hashing based on what GetValue returns, leaving
 * Clone, GetValue and SetValue to subclasses. Equals(object) accepts only the exact same runtime
 * type and then compares the two GetValue results.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Model class for representing MSBuild Property values for the Configuration Options
    /// </summary>
    public abstract class ConfigurationOptionValue : IEquatable<ConfigurationOptionValue>,
        IConfigurationOptionValue
    {
        public abstract IConfigurationOptionValue Clone();

        public abstract object GetValue();

        public abstract void SetValue(object value);

        public bool Equals(ConfigurationOptionValue other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static object.Equals treats two null values as equal, so two string values that
            // are both null compare equal.
            return Equals(GetValue(), other.GetValue());
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ConfigurationOptionValue)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // ReSharper disable once NonReadonlyMemberInGetHashCode
            var value = GetValue();
            // A null value hashes to 0. Equal GetValue results give equal hashes, which matches
            // Equals.
            return value?.GetHashCode() ?? 0;
        }
    }
}
