/*
 * Handles a command that removes a variable identified by its id.
 */
using StEditor.Application.Messages.VariableEditorPresenter;

namespace StEditor.Application.ApplicationLayer;
/// <summary>
/// Deletes the variable that the command identifies.
/// </summary>
public interface IRemoveVariableService
{
    Task Handle(RemoveVariableByUId command);
}
