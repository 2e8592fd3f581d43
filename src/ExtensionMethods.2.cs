using System.Collections.Immutable;

namespace StEditor.Application;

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
            if (Equals(item, element)) return index;

            index++;
        }

        return -1;
    }
}
