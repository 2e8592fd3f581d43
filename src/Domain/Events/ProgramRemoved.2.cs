using AgentModel;

namespace StEditor.Application.Domain.Events
{
    /// <summary>
    /// Raised when a program is removed; it carries the name because the program is gone.
    /// </summary>
    internal sealed class ProgramRemoved : DomainEvent
    {
        public Guid ProgramUId { get; }

        internal Guid ComponentUId { get; }

        public string ProgramName { get; }

        public ProgramRemoved(Guid componentUId, Guid programUId, string programName)
        {
            this.ComponentUId = componentUId;
            this.ProgramUId = programUId;
            this.ProgramName = programName;
        }
    }
}
