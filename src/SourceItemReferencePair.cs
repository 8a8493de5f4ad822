/*
 * A value type that pairs a source item with its parent, so the pair can be compared or used as a
 * key in hashed collections. Equality and the hash both combine the two members.
 */
using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public struct SourceItemReferencePair : IEquatable<SourceItemReferencePair>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SourceItemReferencePair"/> struct.
        /// </summary>
        public SourceItemReferencePair(ISourceItem parent, ISourceItem current)
        {
            Parent = parent;
            Current = current;
        }

        public ISourceItem Parent { get; }
        public ISourceItem Current { get; }

        public bool Equals(SourceItemReferencePair other)
        {
            // The static Equals treats two nulls as equal; otherwise it defers to the items' own
            // Equals.
            return Equals(Parent, other.Parent) && Equals(Current, other.Current);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // Only a boxed pair of this struct type can compare equal; any other object gives
            // false.
            return obj is SourceItemReferencePair && Equals((SourceItemReferencePair)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the parent hash by 397 before the XOR keeps (A, B) and (B, A) from
                // always colliding. A null member contributes 0, and unchecked lets the product
                // wrap instead of throwing.
                return (Parent != null ? Parent.GetHashCode() : 0) * 397 ^ (Current != null ? Current.GetHashCode() : 0);
            }
        }

        public static bool operator ==(SourceItemReferencePair left, SourceItemReferencePair right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SourceItemReferencePair left, SourceItemReferencePair right)
        {
            return !(left == right);
        }
    }
}
