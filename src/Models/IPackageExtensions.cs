using System;
using NationalInstruments.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public static class IPackageExtensions
    {
        #region Static Methods

        /// <summary>
        /// Case-sensitive ordinal comparison; a null section matches only a null package Section.
        /// </summary>
        public static bool HasSection(this IPackage package, string section)
        {
            Verifier.VerifyArgumentIsNotNull(package, nameof(package));
            return string.Equals(package.Section, section, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets the actual display version.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <returns>The display version, or null if it is not set.</returns>
        public static string GetActualDisplayVersion(this IPackage package)
        {
            // Returns null whenever the version is not marked as set, even if DisplayVersion holds
            // a value.
            if (!package.IsDisplayVersionSet)
            {
                return null;
            }
            return package.DisplayVersion;
        }

        #endregion Static Methods
    }
}
