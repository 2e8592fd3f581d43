namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Error for a variable whose name was rejected; it adds nothing to the base.
    /// </summary>
    internal sealed class VariableNameError : VariableError
    {
        internal VariableNameError(string message, Guid variableUId, string variableName) 
            : base(message, variableUId, variableName)
        {
        }
    }
}
