/*
 * Event announcing that a program was removed. It carries the component UId, the program UId and
 * the program name as a string.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

/// <summary>
/// Raised when a program is removed; it carries the name because the program is gone.
/// </summary>
internal sealed class ProgramRemoved : DomainEvent
{

    public ProgramRemoved(Guid componentUId, Guid programUId, string programName)
    {
        this.ComponentUId = componentUId;
        this.ProgramUId = programUId;
        this.ProgramName = programName;
    }
    
    public Guid ProgramUId { get; }
    internal Guid ComponentUId { get; }
    public string ProgramName { get; }
}
