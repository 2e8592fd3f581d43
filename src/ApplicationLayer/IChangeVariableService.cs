/*
 * Handles a command that changes a variable identified by its id.
 */
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;
public interface IChangeVariableService
{
    Task Handle(ChangeVariableByUId command);
}
