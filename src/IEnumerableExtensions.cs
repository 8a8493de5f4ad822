using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the elements of the specified collection to the end of the System.Collections.Generic.ICollection`1.
        /// </summary>
        /// <exception cref="ArgumentNullException">collection is null.</exception>
        public static void AddRange<T>(this ICollection<T> @this, IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            foreach (var item in collection)
            {
                @this.Add(item);
            }
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// One exception is rethrown as-is; several are wrapped and flattened; an empty sequence
        /// throws nothing. The source is enumerated once.
        /// </summary>
        public static void ThrowIfAnyExceptions(this IEnumerable<Exception> exceptions)
        {
            var list = exceptions.ToList();
            if (list.Count == 1)
            {
                throw list.Single();
            }
            else if (list.Count > 1)
            {
                // Flatten lifts nested AggregateExceptions into a single level.
                throw new AggregateException(list).Flatten();
            }
        }

        /// <summary>
        /// Gets unique nodes in a tree using breadth-first search.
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

                // The check happens at dequeue, so a node may be queued several times but is
                // yielded only once.
                if (!seen.Contains(current))
                {
                    seen.Add(current);
                    yield return current;

                    foreach (var child in childSelector(current) ?? Enumerable.Empty<T>())
                    {
                        queue.Enqueue(child);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first element of the traversed tree that matches a predicate,
        /// using breadth-first search, or a default value if no element is found.
        /// Laziness means the walk stops at the first match in breadth-first order.
        /// </summary>
        public static T FirstOrDefaultInTree<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> childSelector, Predicate<T> predicate)
        {
            return roots.GetUniqueTreeNodes(childSelector).FirstOrDefault(x => predicate(x));
        }

        /// <summary>
        /// Counts the maximum depth of a traversed node tree.
        /// Walks level by level. A node already seen is not queued again, so cycles end. Unlike
        /// GetUniqueTreeNodes, childSelector must not return null here.
        /// </summary>
        public static int GetTreeHeight<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> childSelector)
        {
            var height = 0;
            var queue = new Queue<T>(roots);
            var seen = new HashSet<T>();

            while (true)
            {
                if (!queue.Any())
                {
                    return height;
                }
                height++;


                var childQueue = new Queue<T>();

                while (queue.Any())
                {
                    // Roots are not added to seen, so a child that points back to a root is queued
                    // and processed again once.
                    foreach (var child in childSelector(queue.Dequeue()))
                    {
                        if (!seen.Contains(child))
                        {
                            childQueue.Enqueue(child);
                            seen.Add(child);
                        }
                    }
                }

                foreach (var child in childQueue)
                {
                    queue.Enqueue(child);
                }
            }
        }
    }
}
