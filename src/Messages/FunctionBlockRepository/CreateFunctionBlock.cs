/*
 * A repository command to create a function block. The success callback, which receives the
 * FunctionBlockSnapshot, is passed to the Command base, and the optional domain event handler
 * defaults to null.
 */
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages.FunctionBlockRepository
{
    internal sealed class CreateFunctionBlock : Command<FunctionBlockSnapshot>
    {
        internal FunctionBlock FunctionBlock { get; }
        internal DomainEventHandler? Handler { get; }

        internal CreateFunctionBlock(FunctionBlock functionBlock, Func<FunctionBlockSnapshot, Task> onSuccess, DomainEventHandler? handler = null) : base(onSuccess)
        {
            FunctionBlock = functionBlock;
            Handler = handler;
        }
    }
}
