/*
 * Handles a command that changes a variable identified by its id.
 */
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;
/// <summary>
/// Applies an edit to the variable that the command identifies.
/// </summary>
public interface IChangeVariableService
{
    Task Handle(ChangeVariableByUId command);
}
