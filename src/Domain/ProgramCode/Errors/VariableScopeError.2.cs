namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Error for a variable scope that was rejected, holding the scope that failed.
    /// </summary>
    internal sealed class VariableScopeError : VariableError
    {
        internal VariableScope InvalidScope { get;}

        internal VariableScopeError(string message, Guid variableUId, string variableName, VariableScope invalidScope) 
            : base(message, variableUId, variableName)
        {
            this.InvalidScope = invalidScope;
        }
    }
}
