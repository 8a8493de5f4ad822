/*
 * Treats products as equal when package name, package version and architecture match by ordinal
 * string comparison; other product properties are ignored.
 */
using System.Collections.Generic;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class ProductComparer : IEqualityComparer<IProduct>
    {
        public bool Equals(IProduct x, IProduct y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.PackageName == y.PackageName && x.PackageVersion == y.PackageVersion && x.Architecture == y.Architecture;
        }

        /// <summary>
        /// Null or empty fields hash as 0, and the three 5447 terms XOR down to one, giving 5447 ^
        /// name ^ version ^ architecture hashes, which stays consistent with Equals.
        /// </summary>
        public int GetHashCode(IProduct obj)
        {
            int seed = 419;
            int factor = 13;
            int nameHash = string.IsNullOrEmpty(obj.PackageName) ? 0 : obj.PackageName.GetHashCode();
            int versionHash = string.IsNullOrEmpty(obj.PackageVersion) ? 0 : obj.PackageVersion.GetHashCode();
            int architectureHash = string.IsNullOrEmpty(obj.Architecture) ? 0 : obj.Architecture.GetHashCode();
            return factor * seed ^ nameHash ^ (factor * seed ^ versionHash) ^ (factor * seed ^ architectureHash);
        }
    }
}
