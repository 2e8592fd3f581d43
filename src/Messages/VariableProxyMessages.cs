/*
 * Immutable proxy messages about a variable's prepared value, each keyed by the variable's Guid:
 * request an update, report an update error with text, reset the value, and announce a new value.
 */
using System;
using AgentModel.Contract;

namespace StEditor.Application.Messages;

public sealed class UpdatePreparedValue(Guid variableUId) : IOnlineVariableProxyMessage
{
    public Guid VariableUId { get; } = variableUId;
}

public sealed class UpdatePreparedValueError(Guid variableUId, string errorMessage) : IOnlineVariableProxyMessage
{
    public Guid VariableUId { get; } = variableUId;

    public string ErrorMessage { get; } = errorMessage;
}

public sealed class ResetPreparedValue(Guid variableUId) : IOnlineVariableProxyMessage
{
    public Guid VariableUId { get; } = variableUId;
}

/// <summary>
/// Carries the new value as text with two flags, whether to write immediately and whether the value
/// is forced, each stored as given.
/// </summary>
public sealed class VariablePreparedValueChanged(
    Guid variableUId,
    string newValue,
    bool isWriteImmediately,
    bool isForced) : IOnlineVariableProxyMessage
{
    public Guid VariableUId { get; } = variableUId;

    public string NewValue { get; } = newValue;

    public bool IsWriteImmediately { get; } = isWriteImmediately;

    public bool IsForced { get; } = isForced;
}
