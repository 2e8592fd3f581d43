/*
 * A repository command to create a function. The success callback, which receives the
 * FunctionSnapshot, is passed to the Command base, and the optional domain event handler defaults
 * to null.
 */
using AgentModel;
using StEditor.Application.Domain.Function;

namespace StEditor.Application.Messages.FunctionRepository
{
    internal sealed class CreateFunction : Command<FunctionSnapshot>
    {
        internal Function Function { get; }
        internal DomainEventHandler? Handler { get; }

        internal CreateFunction(Function function, Func<FunctionSnapshot, Task> onSuccess, DomainEventHandler? handler = null) : base(onSuccess)
        {
            Function = function;
            Handler = handler;
        }
    }
}
