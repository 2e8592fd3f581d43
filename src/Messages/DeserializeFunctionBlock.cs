/*
 * A request for the serializer to load one function block from the listed file names for the
 * component given by ComponentUId, with its SuccessfulResult sent back on Channel.
 */
using System.Collections.Immutable;
using AgentModel;
using EditorModule.MessageSystem;

namespace StEditor.Application.Messages;

public class DeserializeFunctionBlock : ISerializerMessage
{
    internal IImmutableList<string> FileNames { get; }
    internal Guid ComponentUId { get; }
    internal IMessageChannel<SuccessfulResult> Channel { get; }

    public DeserializeFunctionBlock(IMessageChannel<SuccessfulResult> channel, IImmutableList<string> fileNames, Guid componentUId)
    {
        Channel = channel;
        FileNames = fileNames;
        ComponentUId = componentUId;
    }
}
