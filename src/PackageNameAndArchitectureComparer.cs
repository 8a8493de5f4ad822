/*
 * Treats packages as equal when name, display name and architecture match and ignores version, so
 * different versions of one package compare equal.
 */
using System.Collections.Generic;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class PackageNameAndArchitectureComparer : IEqualityComparer<IPackage>
    {
        public bool Equals(IPackage x, IPackage y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.PackageName == y.PackageName && x.DisplayName == y.DisplayName && x.Architecture == y.Architecture;
        }

        /// <summary>
        /// Hashes only the fields Equals compares, with null or empty fields counted as 0; the
        /// three 5447 terms XOR down to a single one in the result.
        /// </summary>
        public int GetHashCode(IPackage obj)
        {
            int seed = 419;
            int factor = 13;
            int nameHash = string.IsNullOrEmpty(obj.PackageName) ? 0 : obj.PackageName.GetHashCode();
            int displayNameHash = string.IsNullOrEmpty(obj.DisplayName) ? 0 : obj.DisplayName.GetHashCode();
            int architectureHash = string.IsNullOrEmpty(obj.Architecture) ? 0 : obj.Architecture.GetHashCode();
            return factor * seed ^ nameHash ^ (factor * seed ^ displayNameHash) ^ (factor * seed ^ architectureHash);
        }
    }
}
