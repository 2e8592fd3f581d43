/*
 * A repository command to create a program. The success callback, which receives the resulting
 * ProgramSnapshot, is passed to the Command base, and the optional domain event handler defaults
 * to null.
 */
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages.ProgramCodeRepository
{
    internal sealed class CreateProgram : Command<ProgramSnapshot>
    {
        internal Program Program { get; }
        internal DomainEventHandler? Handler { get; }

        internal CreateProgram(Program program, Func<ProgramSnapshot, Task> onSuccess, DomainEventHandler? handler = null) : base(onSuccess)
        {
            Program = program;
            Handler = handler;
        }
    }
}
