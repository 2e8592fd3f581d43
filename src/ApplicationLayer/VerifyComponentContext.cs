/*
 * Carries what a component verification request needs: the component id, the channel that receives
 * the successful result, and the completion header.
 */
using AgentModel.Messages;
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

public readonly struct VerifyComponentContext
{
    public VerifyComponentContext(Guid componentUId, IMessageChannel<SuccessfulResult> returnChannel, CompletionHeader header)
    {
        ComponentUId = componentUId;
        ReturnChannel = returnChannel;
        Header = header;
    }

    public Guid ComponentUId { get; }
    public IMessageChannel<SuccessfulResult> ReturnChannel { get; }
    public CompletionHeader Header { get; }
}
