/*
 * Compares instances by identity only, ignoring any overridden Equals or GetHashCode, through
 * ReferenceEquals and RuntimeHelpers.GetHashCode; Default lazily creates one shared instance per T
 * on first use.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class ObjectReferenceEqualityComparer<T> : EqualityComparer<T> where T : class
    {
        private static IEqualityComparer<T> _defaultComparer;
        public static new IEqualityComparer<T> Default
        {
            get { return _defaultComparer ?? (_defaultComparer = new ObjectReferenceEqualityComparer<T>()); }
        }

        public override bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
