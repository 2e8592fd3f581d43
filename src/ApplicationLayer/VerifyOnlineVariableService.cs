/*
 * Sends a value check for an online variable to the language server dispatcher and reports the
 * answer to the given presenter through callbacks. The session id and variable hash identify the
 * variable, and isForced becomes the command's Fix flag.
 */
using AgentModel.Contract;
using LanguageServerProxy.Messages;
using LanguageServerProxy.Messages.OnlineMode.Requests;
using OnlineVariablesMessage = StEditor.Application.Messages.OnlineVariablesMessage;
using StEditor.Application.Properties;

namespace StEditor.Application.ApplicationLayer;

internal sealed class VerifyOnlineVariableService : IVerifyOnlineVariableService
{
    private readonly IAgent<ILanguageServerMessage> _lspDispatcher;

    public VerifyOnlineVariableService(IAgent<ILanguageServerMessage> lspDispatcher)
    {
        _lspDispatcher = lspDispatcher;
    }

    /// <summary>
    /// The returned task is the one from the send, so the presenter learns the outcome later,
    /// through OnSuccess or OnFailure.
    /// </summary>
    public Task VerifyValue(string value, string variableHash, bool isForced, int sessionId, IAgent presenter)
    {
        // On success the presenter gets the prepared-value message marked as fixed; on failure it
        // gets the same message carrying the localized validation error.
        return _lspDispatcher.Send(new VerifyOnlineVariableValueCommand
        {
            SessionId = sessionId,
            VariableHash = variableHash,
            Value = value,
            Fix = isForced,
            OnSuccess = () => presenter.Send(OnlineVariablesMessage.ShowPreparedValueError.AsFixed()),
            OnFailure = () => presenter.Send(OnlineVariablesMessage.ShowPreparedValueError.WithError(Resources.VariableValueValidationFailure))
        });
    }
}
