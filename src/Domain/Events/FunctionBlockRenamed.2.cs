/*
 * A domain event recorded when a function block's name changes. It carries only the new name and
 * the component id, not the old name.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events
{
    internal class FunctionBlockRenamed : DomainEvent
    {
        public string NewName { get; }

        public Guid ComponentUId { get; }

        public FunctionBlockRenamed(string newName, Guid componentUId)
        {
            this.NewName = newName;
            this.ComponentUId = componentUId;
        }
    }
}
