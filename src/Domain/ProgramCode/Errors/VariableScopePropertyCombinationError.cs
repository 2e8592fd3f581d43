/*
 * Variable error for a scope and property that are invalid together, holding both values. Neither
 * of them enters equality, which stays the message plus the variable UId.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for a scope and property that are each allowed alone but not together; both values are
/// kept.
/// </summary>
internal sealed class VariableScopePropertyCombinationError
    : VariableError
{
    internal VariableScope InvalidScope { get; }
    internal VariableProperty InvalidProperty { get; }

    internal VariableScopePropertyCombinationError(string message, Guid variableUId, string variableName, VariableScope invalidScope, VariableProperty invalidProperty)
        : base(message, variableUId, variableName)
    {
        this.InvalidScope = invalidScope;
        this.InvalidProperty = invalidProperty;
    }
}
