/*
 * Adds or removes each item of a sequence on any ICollection, one call per item, in the sequence's
 * order.
 */
using System.Collections.Generic;

namespace Solo.Renderer.Toolbox.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void AddRange<T>(this ICollection<T> collection, params T[] items)
        {
            // The cast selects the IEnumerable overload; without it the array argument would bind
            // back to this overload and recurse.
            collection.AddRange((IEnumerable<T>)items);
        }

        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Remove(item);
            }
        }
    }
}
