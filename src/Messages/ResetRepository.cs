/*
 * Asks for the repository to be reset, with an optional async callback that defaults to null.
 */
using FunctionalProgramming;
using System.Threading.Tasks;

namespace StEditor.Application.Messages
{
    /// <summary>
    /// Команда на сброс хранилища данных
    /// </summary>
    internal class ResetRepository
    {
        internal Option<System.Func<Task>> OnReseted { get; }

        internal ResetRepository(System.Func<Task> onReseted = null)
        {
            // Converting null yields an empty Option, so callers check OnReseted and never call null.
            OnReseted = onReseted;
        }
    }
}
