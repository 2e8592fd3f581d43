/*
 * Adds a linear search to read-only lists. It returns the position of the first element equal to
 * the given value under static object.Equals, or -1 when nothing matches.
 */
using System.Collections.Generic;

namespace StEditor.Application
{
    /// <summary>
    /// Расширения методов
    /// </summary>
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Linear search using object.Equals; returns -1 when the element is absent or the list is
        /// empty.
        /// </summary>
        internal static int IndexOf<T>(this IReadOnlyList<T> self, T element)
        {
            var index = 0;
            foreach (var item in self)
            {
                // object.Equals accepts null on either side, so searching for null finds the first
                // null item instead of throwing.
                if (Equals(item, element))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }
}
