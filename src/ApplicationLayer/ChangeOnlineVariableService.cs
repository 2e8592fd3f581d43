/*
 * Applies a prepared value entered for an online variable: an empty entry clears the prepared
 * value, and anything else is forwarded to the variable proxy.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.Events.OnlineMode;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionBlockRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.OnlineVariablesMessage;
using StEditor.Application.Messages.PresenterManager;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Messages.StEditorPresenter;
using UniformResourceName;
using static FunctionalProgramming.Prelude;

namespace StEditor.Application.ApplicationLayer;

internal sealed class ChangeOnlineVariableService(IEventHandler eventHandler) : IChangeOnlineVariableService
{
    private readonly IEventHandler _eventHandler = eventHandler;
    /// <summary>
    /// A null or empty value makes the presenter reset the prepared value and, at the same time,
    /// raises a VariableValueWasResetEvent that names the program plugin as sender. Any other value
    /// goes to the proxy with the third argument fixed to false and isForced passed through. For
    /// example, "" resets and "5" is forwarded.
    /// </summary>
    public Task ChangePreparedValue(Guid variableUId, string value, bool isForced, IAgent<IOnlineVariableProxyMessage> proxy, IAgent presenter) =>
        Some(value).IfElse(
            v => string.IsNullOrEmpty(v),
            _ => Task.WhenAll([
                presenter.Send(new ResetVariablePreparedValue(variableUId)),
                _eventHandler.Send(new VariableValueWasResetEvent()
                {
                    VariableUId =  variableUId,
                    SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName)
                })
            ]),
            v => proxy
                .Send(new VariablePreparedValueChanged(variableUId, v, false, isForced)));

}
