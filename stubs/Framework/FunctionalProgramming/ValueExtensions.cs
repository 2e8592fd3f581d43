// Stand-in for the outside library FunctionalProgramming: lifting any value into Option or Task.
namespace FunctionalProgramming;

public static class ValueExtensions
{
    /// <summary>Some(value) without a null check, as Prelude.Some.</summary>
    public static Option<T> Some<T>(this T value) => Prelude.Some(value);

    /// <summary>null gives None, anything else gives Some.</summary>
    public static Option<T> AsOption<T>(this T? value) => OptionExtensions.AsOption(value);

    /// <summary>Awaits the task; a null result gives None.</summary>
    public static Task<Option<T>> AsOption<T>(this Task<T?> task) => OptionExtensions.AsOption(task);

    public static Task<T> AsTask<T>(this T value) => Task.FromResult(value);
}
