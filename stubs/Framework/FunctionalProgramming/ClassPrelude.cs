// Stand-in for the outside library FunctionalProgramming: ClassPrelude, helpers for reference types.
namespace FunctionalProgramming;

public static class ClassPrelude
{
    /// <summary>Runs <paramref name="body"/> and disposes <paramref name="disposable"/> once its task has ended.</summary>
    public static async Task Using<T>(this T disposable, Func<T, Task> body) where T : IDisposable
    {
        using (disposable)
        {
            await body(disposable);
        }
    }
}
