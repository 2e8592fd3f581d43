/*
 * Keeps the function blocks of the session in memory, keyed by FunctionBlockComponentUId:
 * creates, updates, loads and removes them; removing raises FunctionBlockRemoved to the caller's
 * handler.
 */
using AgentModel;
using AgentModel.Contract;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Messages.FunctionBlockRepository;

namespace StEditor.Application.Infrastructure;

/// <summary>
/// The base class keys blocks through ComponentUIdOf and matches names through ComponentNameOf,
/// ignoring case.
/// </summary>
internal sealed class FunctionBlockRepository : ComponentRepository<FunctionBlock>
{
    public FunctionBlockRepository(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        // Store replaces any block with the same UId. OnSuccess receives a snapshot taken after
        // the recorded events were sent and cleared.
        RegisterHandler<CreateFunctionBlock>(command =>
            Store(command.FunctionBlock, command.Handler, () => command.OnSuccess(command.FunctionBlock.CreateSnapshot())));
        // Find returns null for an unknown UId. The base Update turns that null into an
        // InvalidOperationException, which goes to OnFailure.
        RegisterHandler<UpdateFunctionBlockByComponentUId>(command =>
            Update(Find(command.ComponentUId), command.Update, command.Handler, command.OnSuccess, command.OnFailure));
    }

    protected override Guid ComponentUIdOf(FunctionBlock component) => component.FunctionBlockComponentUId;

    protected override Name ComponentNameOf(FunctionBlock component) => component.ComponentName;

    /// <summary>
    /// The event carries the name's Value text rather than the Name object.
    /// </summary>
    protected override DomainEvent RemovedEvent(FunctionBlock component) =>
        new FunctionBlockRemoved(component.FunctionBlockComponentUId, component.ComponentName.Value);
}
