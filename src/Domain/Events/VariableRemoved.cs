using AgentModel;

namespace StEditor.Application.Domain.Events;

/// <summary>
/// Event announcing that a variable was removed. It identifies the variable by UId and its
/// component by UId, with no names.
/// </summary>
public class VariableRemoved : DomainEvent
{
    public VariableRemoved(Guid variableUId, Guid componentUId)
    {
        this.VariableUId = variableUId;
        this.ComponentUId = componentUId;
    }

    public Guid VariableUId { get; }
    public Guid ComponentUId { get; }
}
