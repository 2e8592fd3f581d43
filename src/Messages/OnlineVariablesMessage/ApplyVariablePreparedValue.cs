/*
 * A message that names, by UId, the online variable whose prepared value is to be applied.
 */
namespace StEditor.Application.Messages.OnlineVariablesMessage
{
    public sealed class ApplyVariablePreparedValue
    {
        public Guid VariableUId { get; }
        public ApplyVariablePreparedValue(Guid variableUId)
        {
            VariableUId = variableUId;
        }
    }
}
