/*
 * Treats packages as equal when name, display name, version, actual display version and
 * architecture all match by ordinal string equality; a difference in any of these makes them
 * distinct.
 */
using System.Collections.Generic;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class PackageComparer : IEqualityComparer<IPackage>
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
            return x.PackageName == y.PackageName && x.DisplayName == y.DisplayName && x.Version == y.Version && x.GetActualDisplayVersion() == y.GetActualDisplayVersion() && x.Architecture == y.Architecture;
        }

        /// <summary>
        /// Null or empty fields hash as 0. Each field hash is XORed with 13*419 = 5447, and because
        /// that constant appears five times, an odd count, it is left in the result once. XOR
        /// ignores order, so swapping two field values gives the same hash; that only adds
        /// collisions, and equal packages still hash equally.
        /// </summary>
        public int GetHashCode(IPackage obj)
        {
            int seed = 419;
            int factor = 13;
            int nameHash = string.IsNullOrEmpty(obj.PackageName) ? 0 : obj.PackageName.GetHashCode();
            int displayNameHash = string.IsNullOrEmpty(obj.DisplayName) ? 0 : obj.DisplayName.GetHashCode();
            int versionHash = string.IsNullOrEmpty(obj.Version) ? 0 : obj.Version.GetHashCode();
            int displayVersionHash = string.IsNullOrEmpty(obj.GetActualDisplayVersion()) ? 0 : obj.GetActualDisplayVersion().GetHashCode();
            int architectureHash = string.IsNullOrEmpty(obj.Architecture) ? 0 : obj.Architecture.GetHashCode();
            return factor * seed ^ nameHash ^ (factor * seed ^ displayNameHash) ^ (factor * seed ^ versionHash) ^ (factor * seed ^ displayVersionHash) ^ (factor * seed ^ architectureHash);
        }
    }
}
