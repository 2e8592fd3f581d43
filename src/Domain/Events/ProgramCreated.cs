/*
 * Event announcing that a program was created. It carries the program's source code as a string.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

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
