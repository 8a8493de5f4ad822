using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Enumerates the source once. No exceptions means the method returns normally, one is
        /// rethrown as is, and several are combined.
        /// </summary>
        public static void ThrowIfAnyExceptions(this IEnumerable<Exception> exceptions)
        {
            var exceptionList = exceptions.ToList();

            if (exceptionList.Count == 1)
            {
                throw exceptionList.Single();
            }

            /// If more than one exception then inner most exceptions will be shallow and contain useless information.
            if (exceptionList.Count > 1)
            {
                throw new AggregateException(exceptionList).Flatten();
            }
        }

        /// <summary>
        /// Breadth-first and lazy. Roots come first in their given order, and each node is yielded
        /// once under T's default equality, so cycles end. A null child list counts as no children.
        /// </summary>
        public static IEnumerable<T> GetUniqueTreeNodes<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> childSelector)
        {
            var queue = new Queue<T>(roots);
            var seen = new HashSet<T>();

            while (queue.Any())
            {
                var current = queue.Dequeue();
                if (!seen.Contains(current))
                {
                    seen.Add(current);

                    yield return current;

                    foreach (var child in childSelector(current) ?? Enumerable.Empty<T>())
                        queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Laziness means the walk stops at the first match in breadth-first order. Default(T) is
        /// returned when nothing matches.
        /// </summary>
        public static T FirstOrDefaultInTree<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> childSelector, Predicate<T> predicate)
        {
            return GetUniqueTreeNodes(roots, childSelector).FirstOrDefault(x => predicate(x));
        }

        /// <summary>
        /// Walks level by level. A node already seen is not queued again, so cycles end. Unlike
        /// GetUniqueTreeNodes, childSelector must not return null here.
        /// </summary>
        public static int GetTreeHeight<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> childSelector)
        {
            var height = 1;
            var queue = new Queue<T>(roots);
            var seen = new HashSet<T>();

            while (true)
            {
                if (!queue.Any())
                    return height;

                height++;

                var newQueue = new Queue<T>();
                while (queue.Any())
                {
                    foreach (var child in childSelector(queue.Dequeue()))
                    {
                        if (!seen.Contains(child))
                        {
                            newQueue.Enqueue(child);
                            seen.Add(child);
                        }
                    }
                }

                foreach (var item in newQueue)
                    queue.Enqueue(item);
            }
        }
    }
}
