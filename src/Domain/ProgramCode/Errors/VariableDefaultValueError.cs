/*
 * Variable error that carries the rejected default value. Equality is inherited unchanged, so it
 * compares only the message and the variable UId, not InvalidValue.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for a variable whose default value was rejected; the rejected value is kept as given.
/// </summary>
internal sealed class VariableDefaultValueError(string message, Guid variableUId, string variableName, object invalidValue)
    : VariableError(message, variableUId, variableName)
{
    internal object InvalidValue { get; } = invalidValue;
}
