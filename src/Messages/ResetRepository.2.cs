using System;
using System.Threading.Tasks;
using FunctionalProgramming;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда на сброс хранилища данных
/// </summary>
internal class ResetRepository
{
    internal Option<Func<Task>> OnReseted { get; }

    internal ResetRepository(Func<Task> onReseted = null)
    {
        // Converting null yields an empty Option, so callers check OnReseted and never call null.
        OnReseted = (Option<Func<Task>>)onReseted;
    }
}
