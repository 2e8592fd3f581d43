/*
 * A notice that a component's presenter agent and variable presenter agent exist. Anyone can build
 * it, but only this assembly can read its properties.
 */
using AgentModel.Contract;

namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Reports a new presenter and its variable presenter, so both can be registered under the
/// component id.
/// </summary>
public sealed class PresenterCreated
{
    internal Guid ComponentUId { get; }
    internal IAgent Presenter { get; }
    internal IAgent VariablePresenter { get; }

    public PresenterCreated(Guid componentUId, IAgent presenter, IAgent variablePresenter)
    {
        ComponentUId = componentUId;
        Presenter = presenter;
        VariablePresenter = variablePresenter;
    }
}
