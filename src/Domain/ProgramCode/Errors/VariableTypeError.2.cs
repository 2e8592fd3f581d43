namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Error for a variable type name that was rejected; the name is kept as given.
    /// </summary>
    internal sealed class VariableTypeError : VariableError
    {
        internal string InvalidTypeName { get; }

        internal VariableTypeError(string message, Guid variableUId, string variableName, string invalidTypeName) 
            : base(message, variableUId, variableName)
        {
            this.InvalidTypeName = invalidTypeName;
        }
    }
}
