using System;
using System.Threading.Tasks;
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages.ProgramCodeRepository;

/// <summary>
/// Request to run an async update on the program found by its component id, with an optional
/// handler for the domain events it raises.
/// </summary>
internal class UpdateProgramByComponentUId
{
    internal UpdateProgramByComponentUId(
        Guid componentUId, 
        Func<Program, Task> update,
        DomainEventHandler? handler = default)
    {
        this.ComponentUId = componentUId;
        this.Update = update;
        this.Handler = handler;
    }

    internal Guid ComponentUId { get; }
    
    public Func<Program, Task> Update { get; }
    
    public DomainEventHandler? Handler { get; }
}
