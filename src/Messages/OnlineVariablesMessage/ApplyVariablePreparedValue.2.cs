using System;

namespace StEditor.Application.Messages.OnlineVariablesMessage;

/// <summary>
/// Request to apply the prepared online value of the given variable.
/// </summary>
public sealed class ApplyVariablePreparedValue
{
    public ApplyVariablePreparedValue(Guid variableUId) => this.VariableUId = variableUId;

    public Guid VariableUId { get; }
}
