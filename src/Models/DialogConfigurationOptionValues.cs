/*
 * Holds an ordered list of nested option values plus an optional callback that takes a value list
 * and an object and returns a Task. Equality and hashing work element by element in order, so two
 * instances built from separately cloned lists compare equal as long as each pair of elements
 * does. Clone copies every element, while GetValue hands out the live list that SetValue refills
 * in place.
 */
using NationalInstruments.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class DialogConfigurationOptionValues : ConfigurationOptionValue, IEquatable<DialogConfigurationOptionValues>,
        IDialogConfigurationOptionValues
    {
        public IList<IConfigurationOptionValue> Values { get; }

        public Func<IList<IConfigurationOptionValue>, object, Task> ShowDialog { get; }

        public DialogConfigurationOptionValues(IList<IConfigurationOptionValue> values) : this(values, null)
        {
        }

        public DialogConfigurationOptionValues(IList<IConfigurationOptionValue> values,
            Func<IList<IConfigurationOptionValue>, object, Task> showDialog)
        {
            // Copying the list means later changes to the caller's list do not reach this value.
            Values = new List<IConfigurationOptionValue>(values);
            ShowDialog = showDialog;
        }

        /// <inheritdoc />
        public override IConfigurationOptionValue Clone()
        {
            // Each element is cloned, so the copy can be edited without touching this one; the
            // callback is shared.
            return new DialogConfigurationOptionValues(Values.Select(v => v.Clone()).ToList(), ShowDialog);
        }

        /// <inheritdoc />
        public override object GetValue()
        {
            return Values;
        }

        /// <inheritdoc />
        public override void SetValue(object values)
        {
            var newValues = (IList<IConfigurationOptionValue>)values;
            Values.Clear();
            Values.AddRange(newValues);
        }

        /// <inheritdoc />
        public bool Equals(DialogConfigurationOptionValues other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Lists of different lengths differ. Otherwise elements are compared pairwise by
            // position, so [a, b] and [b, a] are unequal unless a equals b.
            if (Values.Count != other.Values.Count)
            {
                return false;
            }

            for (var i = 0; i < Values.Count; i++)
            {
                if (!Values[i].Equals(other.Values[i]))
                {
                    return false;
                }
            }
            return true;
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
            return Equals((DialogConfigurationOptionValues)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // With no elements the hash is this seed times 397, with overflow wrapping.
                // Otherwise each element multiplies the running hash by 397 and XORs in its own
                // hash, so order affects the result and a null element adds 0.
                var hashCode = 6700417;

                if (Values == null || !Values.Any())
                {
                    hashCode *= 397;
                }
                else
                {
                    foreach (var value in Values)
                    {
                        hashCode = (hashCode * 397) ^ (value != null ? value.GetHashCode() : 0);
                    }
                }
                return hashCode;
            }
        }
    }
}
