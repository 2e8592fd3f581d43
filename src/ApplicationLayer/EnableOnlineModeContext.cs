/*
 * Holds the data for one enable-online-mode request: the channel for its result, the possible
 * breakpoint locations, a session id and the completion header.
 */
using System.Collections.Immutable;
using AgentModel.Messages;
using EditorModule.Messages.OnlineMode;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

public readonly struct EnableOnlineModeContext(
    IMessageChannel<EnableOnlineModeResult> returnChannel,
    ImmutableArray<PossibleBreakpoint> possibleBreakpoints,
    int sessionId,
    CompletionHeader header)
{
    public IMessageChannel<EnableOnlineModeResult> ReturnChannel { get; } = returnChannel;
    public ImmutableArray<PossibleBreakpoint> PossibleBreakpoints { get; } = possibleBreakpoints;
    public int SessionId { get; } = sessionId;
    public CompletionHeader Header { get; } = header;
}
