using System.Collections.Immutable;
using EditorModule.Messages.OnlineMode;

namespace StEditor.Application.ApplicationLayer;

public interface IUpdateOnlineVariableService
{
    /// <summary>
    /// Pushes live values to every open editor that shows the owning program component.
    /// </summary>
    Task UpdateOnlineVariables(ImmutableArray<OnlineVariable> variables);
    Task UpdatePreparedValue(Guid variableUId, Guid programComponentUId);
    Task ResetPreparedValue(Guid variableUId, Guid programComponentUId);
    Task UpdatePreparedValueError(Guid variableUId, Guid programComponentUId, string errorMessage);
}
