/*
 * Variable error naming the rejected property. Equality ignores InvalidProperty and compares only
 * the message and the variable UId.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

internal sealed class VariablePropertyError(string message, Guid variableUId, string variableName, VariableProperty invalidProperty) : VariableError(message, variableUId, variableName)
{
    internal VariableProperty InvalidProperty { get; } = invalidProperty;
}
