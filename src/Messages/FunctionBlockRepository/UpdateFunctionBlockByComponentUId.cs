/*
 * A repository request to change the function block found by its component UId. Update receives
 * the FunctionBlock and returns a Task. The handler, success callback and failure callback are all
 * optional and default to null, so whoever receives this message must allow for any of them to be
 * absent.
 */
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages.FunctionBlockRepository;

/// <summary>
/// Request to run an async update on the function block found by its component id, with an optional
/// event handler.
/// </summary>
internal sealed class UpdateFunctionBlockByComponentUId
{
    internal Guid ComponentUId { get; }
    public Func<FunctionBlock, Task> Update { get; }
    public DomainEventHandler? Handler { get; }
    public Func<Task>? OnSuccess { get; }
    public Func<Exception, Task>? OnFailure { get; }
    internal UpdateFunctionBlockByComponentUId(Guid componentUId, Func<FunctionBlock, Task> update,
        DomainEventHandler? handler = null, Func<Task>? onSuccess = null, Func<Exception, Task>? onFailure = null)
    {
        ComponentUId = componentUId;
        Update = update;
        Handler = handler;
        OnSuccess = onSuccess;
        OnFailure = onFailure;
    }
}
