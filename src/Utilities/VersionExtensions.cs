/*
 * Shortens a version string to at most three dot-separated parts after validating it.
 */
using System;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine.Utilities
{
    public static class VersionExtensions
    {
        public static string MakeDisplayVersion(this string version)
        {
            if (!string.IsNullOrEmpty(Validators.ValidatePackageManagerVersion(version)))
            {
                throw new ArgumentException(nameof(version));
            }

            return string.Join( ".", version.Split('.').Take(3));
        }
    }
}
