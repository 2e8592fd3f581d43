using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages.ProgramCodeRepository;

/// <summary>
/// Request to run an async update on the program found by its own unique id rather than by
/// component id.
/// </summary>
internal class UpdateProgramByUniqueId
{
    internal UpdateProgramByUniqueId(
        Guid programCodeUId, Func<Program, Task> update, DomainEventHandler? handler = default)
    {
        this.ProgramCodeUId = programCodeUId;
        this.Update = update;
        this.Handler = handler;
    }

    internal Guid ProgramCodeUId { get; }
    
    public Func<Program, Task> Update { get; }
    
    public DomainEventHandler? Handler { get; }
}
