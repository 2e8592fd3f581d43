// Stand-in for the outside library FunctionalProgramming: TaskEx, the continuation combinators on Task and Task<T>.
using System.Runtime.CompilerServices;

namespace FunctionalProgramming;

/// <summary>
/// Then awaits the receiver and, when it succeeded, runs the continuation (awaiting a returned
/// task). A fault of the receiver or of the continuation faults the returned task.
/// An async lambda fits both Task and ValueTask continuations; the priority makes it a Task one,
/// while a lambda that returns a ValueTask (a channel send) still gets it awaited.
/// </summary>
public static class TaskEx
{
    public static async Task Then(this Task task, Action next)
    {
        await task;
        next();
    }

    [OverloadResolutionPriority(1)]
    public static async Task Then(this Task task, Func<Task> next)
    {
        await task;
        await next();
    }

    public static async Task Then(this Task task, Func<ValueTask> next)
    {
        await task;
        await next();
    }

    public static async Task<R> Then<R>(this Task task, Func<R> next)
    {
        await task;
        return next();
    }

    [OverloadResolutionPriority(1)]
    public static async Task<R> Then<R>(this Task task, Func<Task<R>> next)
    {
        await task;
        return await next();
    }

    public static async Task Then<T>(this Task<T> task, Action<T> next) => next(await task);

    [OverloadResolutionPriority(1)]
    public static async Task Then<T>(this Task<T> task, Func<T, Task> next) => await next(await task);

    public static async Task Then<T>(this Task<T> task, Func<T, ValueTask> next) => await next(await task);

    public static async Task<R> Then<T, R>(this Task<T> task, Func<T, R> next) => next(await task);

    [OverloadResolutionPriority(1)]
    public static async Task<R> Then<T, R>(this Task<T> task, Func<T, Task<R>> next) => await next(await task);

    /// <summary>Awaits the task and drops its result.</summary>
    public static async Task Ignore(this Task task) => await task;

    /// <summary>Awaits the task, then yields <paramref name="value"/>.</summary>
    public static async Task<T> Pure<T>(this Task task, T value)
    {
        await task;
        return value;
    }
}
