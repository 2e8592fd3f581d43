// Stand-in for the outside library FunctionalProgramming: Option helpers and the Task<Option<T>> combinators.
namespace FunctionalProgramming;

public static class OptionExtensions
{
    /// <summary>null gives None, anything else (every value of a value type) gives Some.</summary>
    public static Option<T> AsOption<T>(T? value) => value is null ? default : new Option<T>(value);

    /// <summary>Awaits the task; a null result gives None.</summary>
    public static async Task<Option<T>> AsOption<T>(Task<T?> task) => AsOption(await task);

    /// <summary>The value, or InvalidOperationException when None.</summary>
    public static T Unwrap<T>(this Option<T> option)
        => option.Match(value => value, () => throw new InvalidOperationException("The option is empty."));

    /// <summary>The task held by the option, or a completed task when None.</summary>
    public static Task Unwrap(this Option<Task> option) => option.GetOrElse(Task.CompletedTask);

    /// <summary>Awaits the option; its value, or a task faulted with InvalidOperationException when None.</summary>
    public static async Task<T> Unwrap<T>(this Task<Option<T>> task) => (await task).Unwrap();

    public static async Task<R> Match<T, R>(this Task<Option<T>> task, Func<T, Task<R>> some, Func<Task<R>> none)
        => await (await task).Match(some, none);

    public static async Task Match<T>(this Task<Option<T>> task, Func<T, Task> some, Func<Task> none)
        => await (await task).Match(some, none);

    /// <summary>Awaits the option, then runs <paramref name="both"/> whether it is Some or None.</summary>
    public static async Task MatchAll<T>(this Task<Option<T>> task, Func<Task> both)
    {
        await task;
        await both();
    }

    public static async Task MatchAll<T>(this Task<Option<T>> task, Action both)
    {
        await task;
        both();
    }

    public static async Task<Option<R>> Map<T, R>(this Task<Option<T>> task, Func<T, R> f) => (await task).Map(f);

    public static async Task<Option<R>> Map<T, R>(this Task<Option<T>> task, Func<T, Task<R>> f)
    {
        var option = await task;
        return option.IsSome ? await f(option.Unwrap()) : default(Option<R>);
    }

    /// <summary>Awaits the option and, when Some, the task <paramref name="f"/> returns.</summary>
    public static async Task Map<T>(this Task<Option<T>> task, Func<T, Task> f)
    {
        var option = await task;
        if (option.IsSome) await f(option.Unwrap());
    }

    public static async Task<Option<R>> Bind<T, R>(this Task<Option<T>> task, Func<T, Task<Option<R>>> f)
    {
        var option = await task;
        return option.IsSome ? await f(option.Unwrap()) : default;
    }

    public static async Task<Option<T>> Where<T>(this Task<Option<T>> task, Func<T, bool> predicate)
        => (await task).Where(predicate);

    public static async Task<Option<T>> Tap<T>(this Task<Option<T>> task, Action<T> action) => (await task).Tap(action);

    public static async Task<Option<T>> Tap<T>(this Task<Option<T>> task, Func<T, Task> action)
        => await (await task).Tap(action);

    public static async Task<Option<T>> IfNone<T>(this Task<Option<T>> task, Func<Task> action)
        => await (await task).IfNone(action);

    public static async Task<T> GetOrElse<T>(this Task<Option<T>> task, Func<T> fallback) => (await task).GetOrElse(fallback);
}
