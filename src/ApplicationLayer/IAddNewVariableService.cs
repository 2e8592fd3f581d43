/*
 * Contract for adding a variable to the component given by the command's component id.
 */
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;
public interface IAddNewVariableService
{
    /// <summary>
    /// Adds a variable to the component that the command identifies.
    /// </summary>
    Task Handle(AddNewVariableByComponentUId c);
}
