/*
 * A request to remove a variable, keyed by both the variable UId and the component UId, with the
 * presenter agent it concerns carried along.
 */
using AgentModel.Contract;

namespace StEditor.Application.Messages.VariableEditorPresenter;

/// <summary>
/// Request to remove a variable from the component, naming the presenter that asked for it.
/// </summary>
public class RemoveVariableByUId
{
    public RemoveVariableByUId(Guid variableUId, Guid componentUId, IAgent presenter)
    {
        VariableUId = variableUId;
        ComponentUId = componentUId;
        Presenter = presenter;
    }

    public Guid VariableUId { get; }
    public Guid ComponentUId { get; }
    public IAgent Presenter { get; }
}
