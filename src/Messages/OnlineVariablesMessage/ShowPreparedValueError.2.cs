namespace StEditor.Application.Messages.OnlineVariablesMessage;

/// <summary>
/// Carries the text of an error about a prepared value so it can be shown.
/// </summary>
public sealed class ShowPreparedValueError
{
    public ShowPreparedValueError(string errorMessage) => this.ErrorMessage = errorMessage;

    public string ErrorMessage { get; }
}
