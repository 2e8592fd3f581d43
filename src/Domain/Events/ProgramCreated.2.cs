using AgentModel;

namespace StEditor.Application.Domain.Events
{
    /// <summary>
    /// Raised with the source code of a newly created program.
    /// </summary>
    internal sealed class ProgramCreated : DomainEvent
    {
        public ProgramCreated(string sourceCode)
        {
            this.SourceCode = sourceCode;
        }

        public string SourceCode { get; }
    }
}
