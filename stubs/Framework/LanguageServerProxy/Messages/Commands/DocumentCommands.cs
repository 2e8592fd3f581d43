// Stand-in for the outside library LanguageServerProxy.Messages.Commands: document open/close commands.
namespace LanguageServerProxy.Messages.Commands;

/// <summary>Opens a document in the language server; one of the callbacks runs with the answer.</summary>
public sealed class OpenDocumentCommand : ILanguageServerMessage
{
    public required string Content { get; init; }

    public required FileIdentifier Identifier { get; init; }

    public required string LanguageId { get; init; }

    public required Func<Task> OnSuccess { get; init; }

    public required Func<Task> OnFailure { get; init; }
}

/// <summary>Closes a document in the language server; one of the callbacks runs with the answer.</summary>
public sealed class CloseDocumentCommand : ILanguageServerMessage
{
    public required FileIdentifier Identifier { get; init; }

    public required Func<Task> OnSuccess { get; init; }

    public required Func<Task> OnFailure { get; init; }
}
