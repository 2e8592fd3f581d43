/*
 * Messages for the online variable proxy, each identified by a variable UId and all sharing one
 * marker interface. They cover applying, resetting and changing a prepared value and reporting a
 * failure to set one. ForwardMessage wraps any of these messages together with the agent that sent
 * it.
 */
using AgentModel.Contract;
using StEditor.Application.BoundaryObjects;
using System;

namespace StEditor.Application.Messages
{
    /// <summary>
    /// The wrapped message has the same marker interface, so one forward can wrap another.
    /// </summary>
    public sealed class ForwardMessage : IOnlineVariableProxyMessage
    {
        public IAgent Sender { get; }
        public IOnlineVariableProxyMessage Message { get; }

        public ForwardMessage(IAgent sender, IOnlineVariableProxyMessage message)
        {
            Sender = sender;
            Message = message;
        }
    }

    public sealed class UpdatePreparedValue : IOnlineVariableProxyMessage
    {
        public UpdatePreparedValue(Guid variableUId)
        {
            VariableUId = variableUId;
        }

        public Guid VariableUId { get; }
    }

    /// <summary>
    /// Reports that preparing a value for this variable failed, together with the error text.
    /// </summary>
    public sealed class UpdatePreparedValueError : IOnlineVariableProxyMessage
    {
        public UpdatePreparedValueError(Guid variableUId, string errorMessage)
        {
            VariableUId = variableUId;
            ErrorMessage = errorMessage;
        }

        public Guid VariableUId { get; }
        public string ErrorMessage { get; }
    }

    public sealed class ResetPreparedValue : IOnlineVariableProxyMessage
    {
        public ResetPreparedValue(Guid variableUId)
        {
            VariableUId = variableUId;
        }

        public Guid VariableUId { get; }
    }

    /// <summary>
    /// Carries a new prepared value as text, plus two flags: one to write the value immediately and
    /// one to force it.
    /// </summary>
    public sealed class VariablePreparedValueChanged : IOnlineVariableProxyMessage
    {
        public VariablePreparedValueChanged(Guid variableUId, string newValue, bool isWriteImmediately, bool isForced)
        {
            VariableUId = variableUId;
            NewValue = newValue;
            IsWriteImmediately = isWriteImmediately;
            IsForced = isForced;
        }

        public Guid VariableUId { get; }
        public string NewValue { get; }
        public bool IsWriteImmediately { get; }
        public bool IsForced { get; }
    }
}
