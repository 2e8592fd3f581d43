using System;
using AgentModel.Contract;

namespace StEditor.Application.Messages.VariableEditorPresenter;

/// <summary>
/// Request to remove a variable from the component, naming the presenter that asked for it.
/// </summary>
public class RemoveVariableByUId
{
	public RemoveVariableByUId(Guid variableUId, Guid componentUId, IAgent presenter)
	{
		this.VariableUId = variableUId;
		this.ComponentUId = componentUId;
		this.Presenter = presenter;
	}

	public Guid VariableUId { get; }

	public Guid ComponentUId { get; }

	public IAgent Presenter { get; }
}
