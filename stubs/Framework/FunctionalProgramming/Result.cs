// Stand-in for the outside library FunctionalProgramming: Result<T>, a value or the exception that prevented it.
namespace FunctionalProgramming;

/// <summary>Success with a value, or failure with an exception. default is a success with default(T).</summary>
public readonly struct Result<T>
{
    private readonly T _value;
    private readonly Exception? _error;

    private Result(T value, Exception? error)
    {
        _value = value;
        _error = error;
    }

    public static Result<T> Ok(T value) => new(value, null);

    public static Result<T> Failure(Exception error) => new(default!, error ?? throw new ArgumentNullException(nameof(error)));

    public static implicit operator Result<T>(T value) => Ok(value);

    public static implicit operator Result<T>(Exception error) => Failure(error);

    public R Match<R>(Func<T, R> ok, Func<Exception, R> error) => _error is null ? ok(_value) : error(_error);

    public Result<R> Map<R>(Func<T, R> f) => _error is null ? Result<R>.Ok(f(_value)) : Result<R>.Failure(_error);

    /// <summary>Combines two successes; the first failure (this one, then <paramref name="other"/>) wins.</summary>
    public Result<R> Map<T2, R>(Result<T2> other, Func<T, T2, R> combine)
    {
        return Match(
            value => other.Match(otherValue => Result<R>.Ok(combine(value, otherValue)), Result<R>.Failure),
            Result<R>.Failure);
    }

    /// <summary>On success awaits the side effect; the result is passed on unchanged.</summary>
    public async Task<Result<T>> Tap(Func<T, Task> action)
    {
        if (_error is null) await action(_value);
        return this;
    }
}

public static class ResultExtensions
{
    /// <summary>All successes give a success with the values in order; otherwise the first failure.</summary>
    public static Result<IEnumerable<T>> Sequence<T>(this IEnumerable<Result<T>> results)
    {
        var values = new List<T>();
        foreach (var result in results)
        {
            var failure = result.Match<Exception?>(value => { values.Add(value); return null; }, error => error);
            if (failure is not null) return Result<IEnumerable<T>>.Failure(failure);
        }

        return Result<IEnumerable<T>>.Ok(values);
    }

    public static async Task Match<T>(this Task<Result<T>> task, Func<T, Task> ok, Func<Exception, Task> error)
        => await (await task).Match(ok, error);

    /// <summary>Awaits the result and runs <paramref name="error"/> only on failure.</summary>
    public static async Task MatchError<T>(this Task<Result<T>> task, Func<Exception, Task> error)
        => await (await task).Match(_ => Task.CompletedTask, error);

    public static Task MatchError<T>(this Task<Result<T>> task, Func<Exception, Task> error, CancellationToken cancellationToken)
        => task.WaitAsync(cancellationToken).MatchError(error);

    public static async Task<Result<T>> Tap<T>(this Task<Result<T>> task, Func<T, Task> action)
        => await (await task).Tap(action);

    public static async Task<Result<R>> Map<T, R>(this Task<Result<T>> task, Func<T, R> f, CancellationToken cancellationToken)
        => (await task.WaitAsync(cancellationToken)).Map(f);
}
