/*
 * Event recorded when a rename turns a mismatched name into a matching one. It identifies only the
 * component.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

public class NameMismatchWithFileNameFixed : DomainEvent
{
    internal Guid ComponentUId { get; }

    public NameMismatchWithFileNameFixed(Guid componentUId)
    {
        this.ComponentUId = componentUId;
    }
}
