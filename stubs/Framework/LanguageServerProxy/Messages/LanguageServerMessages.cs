// Stand-in for the outside library LanguageServerProxy.Messages: language-server messages.
using System.Collections.Immutable;

namespace LanguageServerProxy.Messages;

/// <summary>Marks the messages the language-server dispatcher accepts.</summary>
public interface ILanguageServerMessage;

/// <summary>
/// Starts the language server on a POU folder; the server answers through OnInitialized with the
/// names of the POUs and global variable lists it found.
/// </summary>
public sealed class Initialize(
    string pouFolderPath,
    ImmutableArray<string> tokenTypes,
    Func<(ImmutableArray<string> PouNames, ImmutableArray<string> GvlNames), Task> onInitialized)
    : ILanguageServerMessage
{
    public string PouFolderPath { get; } = pouFolderPath;

    public ImmutableArray<string> TokenTypes { get; } = tokenTypes;

    public Func<(ImmutableArray<string> PouNames, ImmutableArray<string> GvlNames), Task> OnInitialized { get; } =
        onInitialized;
}

/// <summary>Stops the language server; OnStopped is called when it has stopped.</summary>
public sealed class StopV2(Func<Task> onStopped) : ILanguageServerMessage
{
    public Func<Task> OnStopped { get; } = onStopped;
}

/// <summary>Names a source file for the document commands.</summary>
public sealed class FileIdentifier(string filePath)
{
    public string FilePath { get; } = filePath;
}
