/*
 * Command carrying a new name, handled by both Function and FunctionBlock.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands;

internal sealed class Rename : AggregateCommand
{
    internal Rename(Name newName)
    {
        NewName = newName;
    }

    internal Name NewName { get; }
}
