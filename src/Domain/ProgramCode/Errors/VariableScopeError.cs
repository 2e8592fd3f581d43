/*
 * Variable error naming the rejected scope. InvalidScope plays no part in equality.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for a variable scope that was rejected, holding the scope that failed.
/// </summary>
internal sealed class VariableScopeError(string message, Guid variableUId, string variableName, VariableScope invalidScope) : VariableError(message, variableUId, variableName)
{
    internal VariableScope InvalidScope { get; } = invalidScope;
}
