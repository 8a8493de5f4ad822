/*
 * Adds each item of a sequence to a collection in order; the first parameter lacks the this
 * modifier, so it is called as a plain static method.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class ICollectionExtensions
    {
        public static void AddRange<T>(ICollection<T> @this, IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            foreach (var item in collection)
                @this.Add(item);
        }
    }
}
