/*
 * A message that names, by UId, the online variable whose prepared value is to be reset.
 */
namespace StEditor.Application.Messages.OnlineVariablesMessage
{
    /// <summary>
    /// Request to discard the prepared online value of the given variable.
    /// </summary>
    public sealed class ResetVariablePreparedValue
    {
        public Guid VariableUId { get; }

        public ResetVariablePreparedValue(Guid variableUId)
        {
            VariableUId = variableUId;
        }
    }
}
