// Stand-in for the outside library FunctionalProgramming: Prelude, the functions imported with using static.
namespace FunctionalProgramming;

public static class Prelude
{
    public static OptionNone None => default;

    public static Option<Unit> Some() => new(Unit.Default);

    /// <summary>Wraps the value as it is; unlike the implicit conversion a null stays Some.</summary>
    public static Option<T> Some<T>(T value) => new(value);

    public static Result<T> Ok<T>(T value) => Result<T>.Ok(value);

    /// <summary>A failure of any Result type: the exception converts implicitly.</summary>
    public static Exception Failure(Exception exception) => exception;

    public static Result<T> TryCatch<T>(Func<T> f)
    {
        try
        {
            return Result<T>.Ok(f());
        }
        catch (Exception ex)
        {
            return Result<T>.Failure(ex);
        }
    }

    /// <summary>Catches both a throw of <paramref name="f"/> and a fault or cancellation of its task.</summary>
    public static async Task<Result<T>> TryCatch<T>(Func<Task<T>> f)
    {
        try
        {
            return Result<T>.Ok(await f());
        }
        catch (Exception ex)
        {
            return Result<T>.Failure(ex);
        }
    }

    public static async Task<Result<Unit>> TryCatch(Func<Task> f)
    {
        try
        {
            await f();
            return Result<Unit>.Ok(Unit.Default);
        }
        catch (Exception ex)
        {
            return Result<Unit>.Failure(ex);
        }
    }

    /// <summary>Waits for both (already running) tasks, then applies <paramref name="f"/> to their results.</summary>
    public static async Task<R> Lift<T1, T2, R>(Func<T1, T2, R> f, Task<T1> a, Task<T2> b)
    {
        await Task.WhenAll(a, b);
        return f(a.Result, b.Result);
    }

    public static async Task<R> Lift<T1, T2, T3, R>(Func<T1, T2, T3, R> f, Task<T1> a, Task<T2> b, Task<T3> c)
    {
        await Task.WhenAll(a, b, c);
        return f(a.Result, b.Result, c.Result);
    }

    public static Func<Task<T1>, Task<T2>, Task<T3>, Task<R>> Lift<T1, T2, T3, R>(Func<T1, T2, T3, R> f)
        => (a, b, c) => Lift(f, a, b, c);

    public static Func<R> Fun<R>(Func<R> f) => f;

    public static Func<T, R> Fun<T, R>(Func<T, R> f) => f;
}
