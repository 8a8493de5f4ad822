/*
 * Treats two staging items as equal when PathEquals reports their destination relative paths
 * equal, so a set can detect items that would land on the same staged file; GetHashCode expects a
 * non-null item.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class ItemToStageDestinationPathsEqualComparer : IEqualityComparer<IItemToStage>
    {
        public bool Equals(IItemToStage x, IItemToStage y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.DestinationRelativePath.PathEquals(y.DestinationRelativePath);
        }

        public int GetHashCode(IItemToStage obj)
        {
            // Hashed ignoring case, as PathEquals compares.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DestinationRelativePath);
        }
    }
}
