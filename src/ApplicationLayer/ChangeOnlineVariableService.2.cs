using AgentModel;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using EditorModule.Messages.Events.OnlineMode;
using FunctionalProgramming;
using StEditor.Application.Messages;
using StEditor.Application.Messages.OnlineVariablesMessage;
using UniformResourceName;
using StEditor.Application;

namespace StEditor.Application.ApplicationLayer;

internal sealed class ChangeOnlineVariableService : IChangeOnlineVariableService
{
    private readonly IEventHandler _eventHandler;

    public ChangeOnlineVariableService(IEventHandler eventHandler)
    {
        _eventHandler = eventHandler;
    }

    /// <summary>
    /// A null or empty value means reset: the presenter clears the prepared value and a reset event
    /// is raised. Any other value goes only to the proxy as a new prepared value.
    /// </summary>
    public Task ChangePreparedValue(Guid variableUId, string value, bool isForced, IAgent<IOnlineVariableProxyMessage> proxy, IAgent presenter)
    {
        return Prelude.Some(value).IfElse(string.IsNullOrEmpty,
            v => Task.WhenAll(
                    presenter.Send(new ResetVariablePreparedValue(variableUId)),
                    _eventHandler.Send(new VariableValueWasResetEvent() { VariableUId = variableUId, SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName) })),
            v => proxy.Send(new VariablePreparedValueChanged(variableUId, v, false, isForced)));
    }
}
