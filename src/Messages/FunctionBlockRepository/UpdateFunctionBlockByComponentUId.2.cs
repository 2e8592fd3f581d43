using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages.FunctionBlockRepository;

/// <summary>
/// Request to run an async update on the function block found by its component id, with an optional
/// event handler.
/// </summary>
internal sealed class UpdateFunctionBlockByComponentUId
{
    internal UpdateFunctionBlockByComponentUId(
        Guid componentUId, Func<FunctionBlock, Task> update, DomainEventHandler? handler = default)
    {
        this.ComponentUId = componentUId;
        this.Update = update;
        this.Handler = handler;
    }

    internal Guid ComponentUId { get; }
    
    public Func<FunctionBlock, Task> Update { get; }
    
    public DomainEventHandler? Handler { get; }
}
