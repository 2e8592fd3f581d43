using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages.ProgramCodeRepository;

/// <summary>
/// A repository request to change a program found by its own program code UId rather than by a
/// component UId. Update receives the Program and returns a Task. The handler and both callbacks
/// are optional and default to null.
/// </summary>
internal class UpdateProgramByUniqueId
{
    internal Guid ProgramCodeUId { get; }
    public Func<Program, Task> Update { get; }
    public DomainEventHandler? Handler { get; }
    public Func<Task>? OnSuccess { get; }
    public Func<Exception, Task>? OnFailure { get; }
    internal UpdateProgramByUniqueId(Guid programCodeUId, Func<Program, Task> update,
        DomainEventHandler? handler = null, Func<Task>? onSuccess = null, Func<Exception, Task>? onFailure = null)
    {
        ProgramCodeUId = programCodeUId;
        Update = update;
        Handler = handler;
        OnSuccess = onSuccess;
        OnFailure = onFailure;
    }
}
