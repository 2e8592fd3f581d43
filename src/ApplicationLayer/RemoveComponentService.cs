/*
 * Removes a program, function or function block by its component id by sending a removal command
 * to the matching repository agent. Each command carries a handler registered for that kind's
 * removed domain event. The caller's result channel is answered only from inside that handler, so
 * the reply depends on the repository raising the event. Program removal additionally notifies
 * other plugins.
 */
using AgentModel;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using EditorModule.Messages.Events;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Messages;
using System;
using System.Threading.Tasks;
using UniformResourceName;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// The error handler and log agent only go to the base constructor; the methods here do not use
/// them directly.
/// </summary>
internal sealed class RemoveComponentService : BaseAgent, IRemoveComponentService
{
    private readonly IRepositoryAgent<Domain.ProgramCode.Program> _programCodeRepo;
    private readonly IRepositoryAgent<Domain.Function.Function> _functionRepo;
    private readonly IRepositoryAgent<Domain.FunctionBlock.FunctionBlock> _functionBlockRepo;
    private readonly IEventHandler _eventHandler;
    private readonly IDomainHandlers _domainHandlers;

    public RemoveComponentService(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IRepositoryAgent<Domain.ProgramCode.Program> programCodeRepo,
        IRepositoryAgent<Domain.Function.Function> functionRepo,
        IRepositoryAgent<Domain.FunctionBlock.FunctionBlock> functionBlockRepo,
        IEventHandler eventHandler,
        IDomainHandlers domainHandlers
        ) : base(errorHandler, logAgent)
    {
        _programCodeRepo = programCodeRepo;
        _functionRepo = functionRepo;
        _functionBlockRepo = functionBlockRepo;
        _eventHandler = eventHandler;
        _domainHandlers = domainHandlers;
    }

    /// <summary>
    /// The ProgramRemovedEvent takes its name from the ProgramRemoved event argument, not from any
    /// lookup here. The plugin notification and the success reply are sent concurrently, and the
    /// handler's task completes when both do.
    /// </summary>
    public Task RemoveProgramBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel)
    {
        return _programCodeRepo.Send(new RemoveComponentByComponentUId(componentUId, _domainHandlers.RegisterHandler<ProgramRemoved>(
            async ev =>
            {
                await Task.WhenAll(
                    _eventHandler.Send(new ProgramRemovedEvent
                    {
                        ProgramName = ev.ProgramName,
                        SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName)
                    }),
                    resultChannel.Send(SuccessfulResult.Instance ).AsTask());
            }))
        );
    }

    /// <summary>
    /// Function removal only replies success; no plugin event is published for it.
    /// </summary>
    public Task RemoveFunctionBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel)
    {
        return _functionRepo.Send(new RemoveComponentByComponentUId(componentUId, _domainHandlers.RegisterHandler<FunctionRemoved>(
            _ => resultChannel.Send(SuccessfulResult.Instance).AsTask()))
        );
    }

    /// <summary>
    /// Same as function removal, keyed on the FunctionBlockRemoved event.
    /// </summary>
    public Task RemoveFunctionBlockBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel)
    {
        return _functionBlockRepo.Send(new RemoveComponentByComponentUId( componentUId, _domainHandlers.RegisterHandler<FunctionBlockRemoved>(
            _ => resultChannel.Send(SuccessfulResult.Instance).AsTask()))
        );
    }
}
