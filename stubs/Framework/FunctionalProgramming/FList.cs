// Stand-in for the outside library FunctionalProgramming: FList<T>, an immutable list with value equality.
using System.Collections;
using System.Runtime.CompilerServices;

namespace FunctionalProgramming;

/// <summary>
/// Immutable ordered list. Every change returns a new list. Two lists are equal when they hold
/// equal elements in the same order.
/// </summary>
[CollectionBuilder(typeof(FList), nameof(FList.CreateRange))]
public sealed class FList<T> : IEnumerable<T>, IEquatable<FList<T>>
{
    private readonly T[] _items;

    internal FList(T[] items) => _items = items;

    public static FList<T> Empty { get; } = new([]);

    public bool IsEmpty => _items.Length == 0;

    /// <summary>The first element; InvalidOperationException on an empty list.</summary>
    public T Head => IsEmpty ? throw new InvalidOperationException("The list is empty.") : _items[0];

    public FList<T> AddFirst(T item) => new([item, .. _items]);

    public FList<T> AddLast(T item) => new([.. _items, item]);

    /// <summary>Puts all <paramref name="items"/>, in their order, before the current elements.</summary>
    public FList<T> AddRangeFirst(IEnumerable<T> items) => new([.. items, .. _items]);

    /// <summary>Removes the first element equal to <paramref name="item"/>; the same list when there is none.</summary>
    public FList<T> Remove(T item)
    {
        var index = Array.FindIndex(_items, current => EqualityComparer<T>.Default.Equals(current, item));
        return index < 0 ? this : new([.. _items.AsSpan(0, index), .. _items.AsSpan(index + 1)]);
    }

    public FList<T> Where(Func<T, bool> predicate) => new(_items.Where(predicate).ToArray());

    public FList<R> Select<R>(Func<T, R> selector) => new(Array.ConvertAll(_items, item => selector(item)));

    public FList<T> Concat(IEnumerable<T> items) => new([.. _items, .. items]);

    /// <summary>Maps every element and keeps only the Some results.</summary>
    public FList<R> Choose<R>(Func<T, Option<R>> chooser)
        => new(_items.Select(chooser).Where(option => option.IsSome).Select(option => option.Unwrap()).ToArray());

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Equals(FList<T>? other)
        => other is not null && _items.AsSpan().SequenceEqual(other._items, EqualityComparer<T>.Default);

    public override bool Equals(object? obj) => Equals(obj as FList<T>);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var item in _items) hash.Add(item);
        return hash.ToHashCode();
    }
}

public static class FList
{
    /// <summary>A list of the given elements in order; also the builder of collection expressions.</summary>
    public static FList<T> CreateRange<T>(params ReadOnlySpan<T> items) => new(items.ToArray());

    public static FList<T> ToFList<T>(this IEnumerable<T> items) => new(items.ToArray());
}
