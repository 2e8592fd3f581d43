using AgentModel;

namespace StEditor.Application.Domain.Events
{
    /// <summary>
    /// Raised when a function block is removed, naming only its component.
    /// </summary>
    internal sealed class FunctionBlockRemoved : DomainEvent
    {
        internal Guid ComponentUId { get; }

        public FunctionBlockRemoved(Guid componentUId)
        {
            this.ComponentUId = componentUId;
        }
    }
}
