/*
 * Event announcing that a function block component was removed. It carries the component UId and
 * the block's name as a plain string.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

internal sealed class FunctionBlockRemoved : DomainEvent
{
    internal Guid ComponentUId { get; }
    internal string FunctionBlockName { get; }
    
    public FunctionBlockRemoved(Guid componentUId, string functionBlockName)
    {
        this.ComponentUId = componentUId;
        this.FunctionBlockName = functionBlockName;
    }
}
