// Stand-in for the language server's dispatcher (IAgent<ILanguageServerMessage>).
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Globalization;
using AgentModel;
using AgentModel.Contract;
using LanguageServerProxy.Messages;
using LanguageServerProxy.Messages.Commands;
using LanguageServerProxy.Messages.OnlineMode.Requests;

namespace StEditor.Hosts;

/// <summary>
/// Initialize lists the .st files of the POU folder; documents are kept while open (path → content);
/// an online value is valid when it is a number or TRUE/FALSE.
/// </summary>
public sealed class LanguageServer : BaseAgent<ILanguageServerMessage>
{
    private readonly ConcurrentDictionary<string, string> _openDocuments = new();

    public LanguageServer(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        RegisterHandler<Initialize>(Initialize);
        RegisterHandler<StopV2>(Stop);
        RegisterHandler<OpenDocumentCommand>(Open);
        RegisterHandler<CloseDocumentCommand>(Close);
        RegisterHandler<VerifyOnlineVariableValueCommand>(Verify);
    }

    /// <summary>The open documents: file path → content.</summary>
    public IReadOnlyDictionary<string, string> OpenDocuments => _openDocuments;

    private static Task Initialize(Initialize message)
    {
        ImmutableArray<string> pouNames = Directory.Exists(message.PouFolderPath)
            ? [.. Directory.GetFiles(message.PouFolderPath, "*.st").Select(file => Path.GetFileNameWithoutExtension(file)).Order()]
            : [];
        return message.OnInitialized((pouNames, []));
    }

    private Task Stop(StopV2 message)
    {
        _openDocuments.Clear();
        return message.OnStopped();
    }

    private Task Open(OpenDocumentCommand message)
    {
        _openDocuments[message.Identifier.FilePath] = message.Content;
        return message.OnSuccess();
    }

    private Task Close(CloseDocumentCommand message)
    {
        _openDocuments.TryRemove(message.Identifier.FilePath, out _);
        return message.OnSuccess();
    }

    private static Task Verify(VerifyOnlineVariableValueCommand message)
    {
        var value = message.Value.Trim();
        var isValid = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
            || value.Equals("TRUE", StringComparison.OrdinalIgnoreCase)
            || value.Equals("FALSE", StringComparison.OrdinalIgnoreCase);
        return isValid ? message.OnSuccess() : message.OnFailure();
    }
}
