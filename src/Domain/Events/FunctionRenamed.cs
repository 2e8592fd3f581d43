/*
 * Event that Function records on rename, with the old and new names and the component UId. It is
 * only recorded when the names actually differ.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

internal class FunctionRenamed : DomainEvent
{
    public Name OldName { get; }
    public Name NewName { get; }
    public Guid ComponentUId { get; }
    
    public FunctionRenamed(Name oldName, Name newName, Guid componentUId)
    {
        this.OldName = oldName;
        this.NewName = newName;
        this.ComponentUId = componentUId;
    }
}
