/*
 * Variable error holding the type name that was rejected. InvalidTypeName is excluded from
 * equality.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for a variable type name that was rejected; the name is kept as given.
/// </summary>
internal sealed class VariableTypeError(string message, Guid variableUId, string variableName, string invalidTypeName) : VariableError(message, variableUId, variableName)
{
    internal string InvalidTypeName { get; } = invalidTypeName;
}
