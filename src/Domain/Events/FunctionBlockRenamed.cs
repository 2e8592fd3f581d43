/*
 * Event that FunctionBlock records on rename, holding the names before and after along with the
 * component UId. It is recorded only when the two names differ.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

internal class FunctionBlockRenamed : DomainEvent
{
    public Name OldName { get; }
    public Name NewName { get; }
    public Guid ComponentUId { get; }

    public FunctionBlockRenamed(Name oldName, Name newName, Guid componentUId) 
    {
        this.OldName = oldName;
        this.NewName = newName;
        this.ComponentUId = componentUId;
    }
}
