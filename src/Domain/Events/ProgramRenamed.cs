/*
 * Event for a program rename, carrying the old and new names and the component UId, in the same
 * shape as the function and function block rename events.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

internal class ProgramRenamed : DomainEvent
{
    public Name OldName { get; }
    public Name NewName { get; }
    public Guid ComponentUId { get; }

    public ProgramRenamed(Name oldName, Name newName, Guid componentUId) 
    {
        this.OldName = oldName;
        this.NewName = newName;
        this.ComponentUId = componentUId;
    }
}
