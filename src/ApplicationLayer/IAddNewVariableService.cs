/*
 * Contract for adding a variable to the component given by the command's component id.
 */
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;
public interface IAddNewVariableService
{
    Task Handle(AddNewVariableByComponentUId c);
}
