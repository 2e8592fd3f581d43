using System;

namespace StEditor.Application.Messages.OnlineVariablesMessage;

/// <summary>
/// Request to discard the prepared online value of the given variable.
/// </summary>
public sealed class ResetVariablePreparedValue
{
    public ResetVariablePreparedValue(Guid variableUId) => this.VariableUId = variableUId;

    public Guid VariableUId { get; }
}
