using System;
using AgentModel.Contract;

namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Reports a new presenter and its variable presenter, so both can be registered under the
/// component id.
/// </summary>
public sealed class PresenterCreated
{
    public PresenterCreated(Guid componentUId, IAgent presenter, IAgent variablePresenter)
    {
        this.ComponentUId = componentUId;
        this.Presenter = presenter;
        this.VariablePresenter = variablePresenter;
    }

    internal Guid ComponentUId { get; }
    
    internal IAgent Presenter { get; }
   
    internal IAgent VariablePresenter { get; }
}
