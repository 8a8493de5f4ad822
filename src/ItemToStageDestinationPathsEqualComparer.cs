using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Two staged items are equal when their destination relative paths match by path comparison.
    /// </summary>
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
            // The hash uses plain string hashing while Equals compares paths, so paths that differ
            // only in a way PathEquals ignores can land in different buckets.
            return obj.DestinationRelativePath.GetHashCode();
        }
    }
}
