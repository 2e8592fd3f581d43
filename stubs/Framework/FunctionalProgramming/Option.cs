// Stand-in for the outside library FunctionalProgramming: Option<T> and its None marker.
namespace FunctionalProgramming;

/// <summary>An empty option of any element type; converts to every Option&lt;T&gt; as None.</summary>
public readonly struct OptionNone;

/// <summary>
/// A value or nothing. default(Option&lt;T&gt;) is None; a null converted implicitly is None.
/// Combinators taking a Func returning Task await it and hand on a Task of the same option.
/// </summary>
public readonly struct Option<T> : IEquatable<Option<T>>
{
    private readonly T _value;

    internal Option(T value)
    {
        _value = value;
        IsSome = true;
    }

    internal bool IsSome { get; }

    public static implicit operator Option<T>(T? value) => value is null ? default : new Option<T>(value);

    public static implicit operator Option<T>(OptionNone _) => default;

    public R Match<R>(Func<T, R> Some, Func<R> None) => IsSome ? Some(_value) : None();

    public Option<R> Map<R>(Func<T, R> f) => IsSome ? new Option<R>(f(_value)) : default;

    public Option<R> Bind<R>(Func<T, Option<R>> f) => IsSome ? f(_value) : default;

    public Option<T> Where(Func<T, bool> predicate) => IsSome && predicate(_value) ? this : default;

    public Option<T> Tap(Action<T> action)
    {
        if (IsSome) action(_value);
        return this;
    }

    public async Task<Option<T>> Tap(Func<T, Task> action)
    {
        if (IsSome) await action(_value);
        return this;
    }

    public Option<T> If(Func<T, bool> predicate, Action<T> action)
    {
        if (IsSome && predicate(_value)) action(_value);
        return this;
    }

    public async Task<Option<T>> If(Func<T, bool> predicate, Func<T, Task> action)
    {
        if (IsSome && predicate(_value)) await action(_value);
        return this;
    }

    /// <summary>On Some runs <paramref name="then"/> or <paramref name="else"/> by the predicate; on None neither.</summary>
    public async Task<Option<T>> IfElse(Func<T, bool> predicate, Func<T, Task> then, Func<T, Task> @else)
    {
        if (IsSome) await (predicate(_value) ? then(_value) : @else(_value));
        return this;
    }

    public async Task<Option<T>> IfNone(Func<Task> action)
    {
        if (!IsSome) await action();
        return this;
    }

    public Option<T> ThrowIfNone<TException>() where TException : Exception, new()
        => IsSome ? this : throw new TException();

    public T GetOrElse(T fallback) => IsSome ? _value : fallback;

    public T GetOrElse(Func<T> fallback) => IsSome ? _value : fallback();

    public Unit Ignore() => Unit.Default;

    public bool Equals(Option<T> other)
        => IsSome == other.IsSome && (!IsSome || EqualityComparer<T>.Default.Equals(_value, other._value));

    public override bool Equals(object? obj) => obj is Option<T> other && Equals(other);

    public override int GetHashCode() => IsSome ? HashCode.Combine(true, _value) : 0;
}
