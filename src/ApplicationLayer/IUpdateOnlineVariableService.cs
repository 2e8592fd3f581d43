/*
 * Applies a batch of online variable values. It can also update or reset a variable's prepared
 * value or record an error for it, addressing the variable by its id and its program's component
 * id.
 */
using EditorModule.Messages.OnlineMode;
using System.Collections.Immutable;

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
