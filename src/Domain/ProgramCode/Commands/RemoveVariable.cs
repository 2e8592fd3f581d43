/*
 * Command asking an aggregate to remove the variable with the given UId. It carries only the UId.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands;

internal sealed class RemoveVariable : AggregateCommand
{
    internal Guid VariableUId { get; }

    internal RemoveVariable(Guid variableUId)
    {
        this.VariableUId = variableUId;
    }

}
