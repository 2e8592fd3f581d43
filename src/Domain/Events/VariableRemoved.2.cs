using AgentModel;

namespace StEditor.Application.Domain.Events
{
    /// <summary>
    /// Raised when a variable is removed; it gives the component, not the program name.
    /// </summary>
    public class VariableRemoved : DomainEvent
    {
        public Guid VariableUId { get; }

        public Guid ComponentUId { get; }

        public VariableRemoved(Guid variableUId, Guid componentUId)
        {
            this.VariableUId = variableUId;
            this.ComponentUId = componentUId;
        }
    }
}
