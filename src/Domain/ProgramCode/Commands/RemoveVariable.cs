/*
 * Command asking an aggregate to remove the variable with the given UId. It carries only the UId.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands;

/// <summary>
/// Command that removes the variable with this id.
/// </summary>
internal sealed class RemoveVariable : AggregateCommand
{
    internal Guid VariableUId { get; }

    internal RemoveVariable(Guid variableUId)
    {
        this.VariableUId = variableUId;
    }

}
