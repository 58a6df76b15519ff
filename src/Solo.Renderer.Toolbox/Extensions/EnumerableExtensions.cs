/*
 * Runs an action on every element in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace Solo.Renderer.Toolbox.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> self, Action<T> action)
        {
            // A List<T> is walked with its struct enumerator rather than the interface one;
            // changing the list inside the action throws InvalidOperationException.
            if (self is List<T> list)
            {
                foreach (var item in list)
                {
                    action(item);
                }
            }
            else
            {
                foreach (var item in self)
                {
                    action(item);
                }
            }
        }
    }
}
