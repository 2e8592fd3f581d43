/*
 * Event announcing that a function component was removed. It carries the component UId and the
 * function's name as a string.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

internal sealed class FunctionRemoved : DomainEvent
{
    internal Guid ComponentUId { get; }
    internal string FunctionName { get; }

    public FunctionRemoved(Guid componentUId, string functionName)
    {
        this.ComponentUId = componentUId;
        this.FunctionName = functionName;
    }
}
