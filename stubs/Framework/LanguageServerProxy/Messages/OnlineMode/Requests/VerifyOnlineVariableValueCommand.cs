// Stand-in for the outside library LanguageServerProxy.Messages.OnlineMode.Requests: VerifyOnlineVariableValueCommand.
namespace LanguageServerProxy.Messages.OnlineMode.Requests;

/// <summary>
/// Asks the language server whether Value is valid for the online variable; OnSuccess runs if it
/// is, OnFailure if not.
/// </summary>
public sealed class VerifyOnlineVariableValueCommand : ILanguageServerMessage
{
    public required int SessionId { get; init; }

    public required string VariableHash { get; init; }

    public required string Value { get; init; }

    public required bool Fix { get; init; }

    public required Func<Task> OnSuccess { get; init; }

    public required Func<Task> OnFailure { get; init; }
}
