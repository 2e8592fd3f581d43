/*
 * Carries the inputs for syncing a component's name: its id, the new name, the channel that
 * receives the success result and the completion header, all fixed at construction.
 */
using AgentModel.Messages;
using EditorModule.MessageSystem;
using System;

namespace StEditor.Application.ApplicationLayer;

public readonly struct SyncComponentNameContext
{
    public SyncComponentNameContext(Guid componentUId, string newName, IMessageChannel<SuccessfulResult> returnChannel, CompletionHeader header)
    {
        ComponentUId = componentUId;
        NewName = newName;
        ReturnChannel = returnChannel;
        Header = header;
    }

    public Guid ComponentUId { get; }

    public string NewName { get; }

    public IMessageChannel<SuccessfulResult> ReturnChannel { get; }

    public CompletionHeader Header { get; }
}
