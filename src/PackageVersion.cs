using System;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    ///     Class representing a Version number in Package Builder
    /// </summary>
    public class PackageVersion
    {
        // ReSharper disable once InconsistentNaming
        private readonly int[] _version;

        /// <summary>
        ///     Major Version number in Package Versioning
        /// </summary>
        public int Major
        {
            // The accessors assume at least four parts; a version parsed from fewer parts throws
            // IndexOutOfRangeException on the missing ones.
            get => _version[0];
            set => _version[0] = value;
        }

        /// <summary>
        ///     Minor Version number in Package Versioning
        /// </summary>
        public int Minor
        {
            get => _version[1];
            set => _version[1] = value;
        }

        /// <summary>
        ///     Update Version number in Package Versioning
        /// </summary>
        public int Update
        {
            get => _version[2];
            set => _version[2] = value;
        }

        /// <summary>
        ///     Build Version number in Package Versioning
        /// </summary>
        public int Build
        {
            get => _version[3];
            set => _version[3] = value;
        }

        /// <summary>
        /// The array is stored without copying, so it is shared with whatever built it.
        /// </summary>
        private PackageVersion(int[] version)
        {
            _version = version;
        }

        /// <summary>
        ///     Generates the PackageVersion class from a string in the format [Major].[Minor].[Update].[Build]
        /// </summary>
        /// <param name="version">String containing a version</param>
        /// <returns>PackageVersion object generated from the string</returns>
        public static PackageVersion FromString(string version)
        {
            return new PackageVersion(version.Split('.').Select(int.Parse).ToArray());
        }

        public override string ToString()
        {
            // Joins every stored part, so "1.2" round-trips as "1.2" and does not gain padding
            // parts.
            return string.Join(".", _version);
        }
    }
}
