/*
 * Variable error about a variable's name. It adds no data to the base.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for a variable whose name was rejected; it adds nothing to the base.
/// </summary>
internal sealed class VariableNameError(string message, Guid variableUId, string variableName)
    : VariableError(message, variableUId, variableName);
