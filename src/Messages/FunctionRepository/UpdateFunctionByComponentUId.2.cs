using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.Function;

namespace StEditor.Application.Messages.FunctionRepository;

/// <summary>
/// Request to run an async update on the function found by its component id, with an optional event
/// handler.
/// </summary>
internal sealed class UpdateFunctionByComponentUId
{
    internal UpdateFunctionByComponentUId(
        Guid componentUId, Func<Domain.Function.Function, Task> update, DomainEventHandler? handler = default)
    {
        this.ComponentUId = componentUId;
        this.Update = update;
        this.Handler = handler;
    }

    internal Guid ComponentUId { get; }
    
    public Func<Domain.Function.Function, Task> Update { get; }
    
    public DomainEventHandler? Handler { get; }
}
