/*
 * A repository request to change the program found by its component UId. Update receives the
 * Program and returns a Task. The handler, success callback and failure callback are all optional
 * and default to null, so whoever receives this message must allow for any of them to be absent.
 */
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages.ProgramCodeRepository
{
    /// <summary>
    /// Request to run an async update on the program found by its component id, with an optional
    /// handler for the domain events it raises.
    /// </summary>
    internal class UpdateProgramByComponentUId
    {
        internal Guid ComponentUId { get; }
        public Func<Program, Task> Update { get; }
        public DomainEventHandler? Handler { get; }
        public Func<Task>? OnSuccess { get; }
        public Func<Exception, Task>? OnFailure { get; }
        internal UpdateProgramByComponentUId(Guid componentUId, Func<Program, Task> update, 
            DomainEventHandler? handler = null, Func<Task>? onSuccess = null, Func<Exception, Task>? onFailure = null)
        {
            ComponentUId = componentUId;
            Update = update;
            Handler = handler;
            OnSuccess = onSuccess;
            OnFailure = onFailure;
        }
    }
}
