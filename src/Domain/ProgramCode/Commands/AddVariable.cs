/*
 * Command asking an aggregate to add the given variable. It only carries the variable and does
 * nothing itself.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands;

/// <summary>
/// Command that adds the given variable to the aggregate that handles it.
/// </summary>
internal class AddVariable : AggregateCommand
{
    internal Variable AddingVariable { get; }

    internal AddVariable(Variable addingVariable)
    {
        this.AddingVariable = addingVariable;
    }
}
