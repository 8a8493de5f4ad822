using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// String helpers. The comparison ones use ordinal rules and are case-insensitive unless
    /// ignoreCase is false.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Only "yes", "true" and "1", in any case, give true. Null, empty and every other text
        /// give false, with no exception.
        /// </summary>
        public static bool ParseBool(this string value)
        {
            return string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(value, "1", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets an Enum based on its <see cref="DisplayAttribute.Name"/>.
        /// </summary>
        /// <typeparam name="TEnum">Enum type.</typeparam>
        /// <param name="name">DisplayAttribute name.</param>
        /// <returns>Enum matching the name.</returns>
        public static TEnum GetEnumFromDisplayName<TEnum>(this string name) where TEnum : struct
        {
            // The struct constraint admits any value type, so the enum check has to happen at run
            // time.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException($"{typeof(TEnum)} is not an enumeration type.");
            }

            // No matching display name yields default(TEnum), the zero value, which cannot be told
            // apart from a member whose value is zero.
            return Enum.GetValues(typeof(TEnum))
                .Cast<TEnum>()
                .FirstOrDefault(e => ((Enum)(object)e).GetAttribute<DisplayAttribute>()?.Name == name);
        }

        public static string ReplaceFirstOccurrenceIgnoreCase(this string str, string oldValue, string newValue)
        {

            // Create a regex that consists of the arg oldValue that is case insensitive.
            // Then replaces the first occurence of this value in the original string str
            // with the arg newValue.

            Regex rx = new Regex(Regex.Escape(oldValue), RegexOptions.IgnoreCase);
            // Escape makes oldValue literal, and doubling '$' makes newValue literal, so "$1" is
            // inserted as the text "$1" rather than a group reference. The count of 1 limits the
            // change to the first match.
            return rx.Replace(str, newValue.Replace("$", @"$$"), 1);
        }

        /// <summary>
        /// <para>Equivalent to <see cref="string.Equals(string,System.StringComparison)"/> with
        /// the <see cref="StringComparison.OrdinalIgnoreCase"/> comparison
        /// or if <paramref name="ignoreCase"/> is false <see cref="StringComparison.Ordinal"/>.</para>
        /// </summary>
        /// <param name="name">Reference <see cref="string"/> on which to compare.</param>
        /// <param name="other">Other <see cref="string"/> to compare against.</param>
        /// <param name="ignoreCase">Whether or not the comparison should be case insensitive.</param>
        /// <returns><see cref="string.Equals(string,System.StringComparison)"/> with the relevant arguments to the method.</returns>
        public static bool OrdinalEquals(this string name, string other, bool ignoreCase = true) => name.Equals(other, ignoreCase
                                                                                                                    ? StringComparison.OrdinalIgnoreCase
                                                                                                                    : StringComparison.Ordinal);

        /// <summary>
        /// Formats the string in an invariant culture.
        /// </summary>
        /// <param name="format">Already existing format set by the programmer.</param>
        /// <param name="args">Args needed by string.Format to format the string.</param>
        /// <returns>Resulting string after string.Format is applied with the set format and the programer provided args.</returns>
        public static string FormatUserText(this string format, params object[] args)
        {
            // Invariant culture keeps number and date formatting the same whatever the user's
            // regional settings.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// <para>Equivalent to <see cref="string.StartsWith(string,System.StringComparison)"/> with
        /// the <see cref="StringComparison.OrdinalIgnoreCase"/> comparison
        /// or if <paramref name="ignoreCase"/> is false <see cref="StringComparison.Ordinal"/>.</para>
        /// </summary>
        /// <param name="str">Reference <see cref="string"/> on which to determine if it starts with the following string.</param>
        /// <param name="value">Other <see cref="string"/> to determine if the str starts with.</param>
        /// <param name="ignoreCase">Whether or not the comparison should be case insensitive.</param>
        /// <returns><see cref="string.StartsWith(string,System.StringComparison)"/> with the relevant arguments to the method.</returns>
        public static bool OrdinalStartsWith(this string str, string value, bool ignoreCase = true)
            => str.StartsWith(value,
                              ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);

        /// <summary>
        /// <para>Equivalent to <see cref="string.EndsWith(string,System.StringComparison)"/> with
        /// the <see cref="StringComparison.OrdinalIgnoreCase"/> comparison
        /// or if <paramref name="ignoreCase"/> is false <see cref="StringComparison.Ordinal"/>.</para>
        /// </summary>
        /// <param name="str">Reference <see cref="string"/> on which to determine if it ends with the following string.</param>
        /// <param name="value">Other <see cref="string"/> to determine if the str ends with.</param>
        /// <param name="ignoreCase">Whether or not the comparison should be case insensitive.</param>
        /// <returns><see cref="string.EndsWith(string,System.StringComparison)"/> with the relevant arguments to the method.</returns>
        public static bool OrdinalEndsWith(this string str, string value, bool ignoreCase = true)
            => str.EndsWith(value,
                              ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

}
