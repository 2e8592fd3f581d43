/*
 * Variable error holding the type name that was rejected. InvalidTypeName is excluded from
 * equality.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

internal sealed class VariableTypeError(string message, Guid variableUId, string variableName, string invalidTypeName) : VariableError(message, variableUId, variableName)
{
    internal string InvalidTypeName { get; } = invalidTypeName;
}
