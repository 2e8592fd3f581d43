namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Error for a variable whose default value was rejected; the rejected value is kept as given.
    /// </summary>
    internal sealed class VariableDefaultValueError : VariableError
    {
        internal object InvalidValue { get; }

        internal VariableDefaultValueError(string message, Guid variableUId, string variableName, object invalidValue) 
            : base(message, variableUId, variableName)
        {
            this.InvalidValue = invalidValue;
        }
    }
}
