namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Error for a variable property that was rejected, holding the property that failed.
    /// </summary>
    internal sealed class VariablePropertyError : VariableError
    {
        internal VariableProperty InvalidProperty { get;}

        internal VariablePropertyError(string message, Guid variableUId, string variableName, VariableProperty invalidProperty) 
            : base(message, variableUId, variableName)
        {
            this.InvalidProperty = invalidProperty;
        }
    }
}
