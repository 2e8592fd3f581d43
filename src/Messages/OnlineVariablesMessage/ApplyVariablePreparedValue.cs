/*
 * A message that names, by UId, the online variable whose prepared value is to be applied.
 */
namespace StEditor.Application.Messages.OnlineVariablesMessage
{
    /// <summary>
    /// Request to apply the prepared online value of the given variable.
    /// </summary>
    public sealed class ApplyVariablePreparedValue
    {
        public Guid VariableUId { get; }
        public ApplyVariablePreparedValue(Guid variableUId)
        {
            VariableUId = variableUId;
        }
    }
}
