using StEditor.Application.Messages;
using StEditor.Application.Messages.VariableEditorPresenter;

namespace StEditor.Application.ApplicationLayer
{
    /// <summary>
    /// Adds a variable to the component that the command identifies.
    /// </summary>
    public interface IAddNewVariableService
    {
        Task Handle(AddNewVariableByComponentUId c);
    }
}
