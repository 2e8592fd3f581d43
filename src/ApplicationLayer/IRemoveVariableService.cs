/*
 * Handles a command that removes a variable identified by its id.
 */
using StEditor.Application.Messages.VariableEditorPresenter;

namespace StEditor.Application.ApplicationLayer;
public interface IRemoveVariableService
{
    Task Handle(RemoveVariableByUId command);
}
