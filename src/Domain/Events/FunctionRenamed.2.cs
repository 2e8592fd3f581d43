/*
 * A domain event recorded by Function when a rename actually changes the name. It carries the
 * previous and new names with the component id.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events
{
    internal class FunctionRenamed : DomainEvent
    {
        public string OldName { get; }

        public string NewName { get; }

        public Guid ComponentUId { get; }

        public FunctionRenamed(string oldName, string newName, Guid componentUId)
        {
            this.OldName = oldName;
            this.NewName = newName;
            this.ComponentUId = componentUId;
        }
    }
}
