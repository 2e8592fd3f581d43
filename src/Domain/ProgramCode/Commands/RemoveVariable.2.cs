using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands
{
    /// <summary>
    /// Command that removes the variable with this id.
    /// </summary>
    internal sealed class RemoveVariable : AggregateCommand
    {
        internal Guid VariableUId { get;}

        internal RemoveVariable(Guid variableUId)
        {
            this.VariableUId = variableUId;
        }
    }
}
