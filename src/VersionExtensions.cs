using System;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Convert a package version number to an abbreviated version number to display to
        /// the end user. We'll only show the first three version digits:
        /// e.g.13.5.1.49154 -> 13.5.1
        /// </summary>
        /// <param name="version">Package version number.</param>
        /// <returns>Version number with at most three parts.</returns>
        public static string MakeDisplayVersion(this string version)
        {
            // Any non-empty message from the validator counts as invalid.
            if (!string.IsNullOrEmpty(Validators.ValidatePackageManagerVersion(version)))
            {
                throw new ArgumentException("MakeDisplayVersion called with invalid " + version + " value.", nameof(version));
            }

            // Keeps at most three parts: "13.5.1.49154" gives "13.5.1", and "13.5" stays "13.5".
            return String.Join(".", version.Split('.').Take(3));
        }

    }
}
