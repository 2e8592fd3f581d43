using AgentModel;

namespace StEditor.Application.Domain.Events
{
    /// <summary>
    /// Raised when a function is removed, naming only its component.
    /// </summary>
    internal sealed class FunctionRemoved : DomainEvent
    {
        internal Guid ComponentUId { get; }

        public FunctionRemoved(Guid componentUId)
        {
            this.ComponentUId = componentUId;
        }
    }
}
