/*
 * Keeps the functions of the session in memory, keyed by FunctionComponentUId: creates, updates,
 * loads and removes them; removing raises FunctionRemoved to the caller's handler.
 */
using AgentModel;
using AgentModel.Contract;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.Function;
using StEditor.Application.Messages.FunctionRepository;

namespace StEditor.Application.Infrastructure;

/// <summary>
/// The base class keys functions by FunctionComponentUId and compares names ignoring case.
/// </summary>
internal sealed class FunctionRepository : ComponentRepository<Function>
{
    public FunctionRepository(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        // Storing a function whose UId is already present overwrites the old one. Its snapshot is
        // passed to OnSuccess once its events have gone to the handler.
        RegisterHandler<CreateFunction>(command =>
            Store(command.Function, command.Handler, () => command.OnSuccess(command.Function.CreateSnapshot())));
        // An unknown UId reaches Update as null and is reported as "not found" through OnFailure,
        // or through the error handler when OnFailure is absent.
        RegisterHandler<UpdateFunctionByComponentUId>(command =>
            Update(Find(command.ComponentUId), command.Update, command.Handler, command.OnSuccess, command.OnFailure));
    }

    protected override Guid ComponentUIdOf(Function component) => component.FunctionComponentUId;

    protected override Name ComponentNameOf(Function component) => component.ComponentName;

    /// <summary>
    /// This event is raised by the repository on removal, carrying the function's UId and plain
    /// name text.
    /// </summary>
    protected override DomainEvent RemovedEvent(Function component) =>
        new FunctionRemoved(component.FunctionComponentUId, component.ComponentName.Value);
}
