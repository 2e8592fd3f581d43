/*
 * Variable error naming the rejected property. Equality ignores InvalidProperty and compares only
 * the message and the variable UId.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for a variable property that was rejected, holding the property that failed.
/// </summary>
internal sealed class VariablePropertyError(string message, Guid variableUId, string variableName, VariableProperty invalidProperty) : VariableError(message, variableUId, variableName)
{
    internal VariableProperty InvalidProperty { get; } = invalidProperty;
}
