/*
 * A repository request to change the DebugMode through Update, which receives it and returns a
 * Task. Unlike the other update messages, both callbacks are required here, and only the handler
 * is optional.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.Messages.DebugModeRepository
{
    internal sealed class UpdateDebugMode
    {
        public Func<DebugMode, Task> Update { get; }
        public Func<Task> OnSuccess { get; }
        public Func<Exception, Task> OnFailure { get; }
        public Option<DomainEventHandler> Handler { get; }

        public UpdateDebugMode(Func<DebugMode, Task> update, Func<Task> onSuccess, Func<Exception, Task> onFailure, DomainEventHandler? handler = null)
        {
            Update = update;
            OnSuccess = onSuccess;
            OnFailure = onFailure;
            // The nullable handler is stored through an implicit conversion into
            // Option<DomainEventHandler>, including when it is null.
            Handler = handler;
        }
    }
}
