/*
 * Holds what a rollback of one component's changes needs: the component's id, the channel that
 * receives the RollbackComponentChangesResult, and the CompletionHeader; all three are fixed at
 * construction.
 */
using EditorModule.MessageSystem;
using System;
using EditorModule.Messages.CommandResults;
using AgentModel.Messages;

namespace StEditor.Application.ApplicationLayer;

public readonly struct RollbackComponentContext(
    Guid componentUId,
    IMessageChannel<RollbackComponentChangesResult> returnChannel,
    CompletionHeader header)
{
    public Guid ComponentUId { get; } = componentUId;
    public IMessageChannel<RollbackComponentChangesResult> ReturnChannel { get; } = returnChannel;
    public CompletionHeader Header { get; } = header;
}
