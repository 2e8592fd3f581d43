// Stand-in for the outside library FunctionalProgramming: ForEach over any sequence and the no-copy array wrap.
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace FunctionalProgramming;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items) action(item);
    }

    /// <summary>Runs the items one after another, each after the previous one's task completed.</summary>
    public static async Task ForEach<T>(this IEnumerable<T> items, Func<T, Task> action)
    {
        foreach (var item in items) await action(item);
    }

    /// <summary>Wraps the array without copying it; the caller must not change the array afterwards.</summary>
    public static ImmutableArray<T> AsImmutableArray<T>(this T[] array) => ImmutableCollectionsMarshal.AsImmutableArray(array);
}
