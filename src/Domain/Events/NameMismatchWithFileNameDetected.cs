/*
 * Event recorded by Function and FunctionBlock whenever their name is mismatched, both at
 * construction and after a rename to a mismatched name. It carries the component UId and the
 * offending name.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

internal sealed class NameMismatchWithFileNameDetected : DomainEvent
{
    internal Guid ComponentUId { get; }
    internal Name ComponentName { get; set; }

    public NameMismatchWithFileNameDetected(Guid componentUId, Name componentName)
    {
        this.ComponentUId = componentUId;
        this.ComponentName = componentName;
    }
}
