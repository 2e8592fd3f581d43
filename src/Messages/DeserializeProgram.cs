/*
 * Asks the serializer to rebuild a program for a component from a list of file names, and to send
 * a successful result on the given channel.
 */
using EditorModule.MessageSystem;
using System;
using System.Collections.Immutable;

namespace StEditor.Application.Messages
{
    public class DeserializeProgram : ISerializerMessage
    {
        internal IImmutableList<string> FileNames { get; }

        internal Guid ComponentUId { get; }

        internal IMessageChannel<SuccessfulResult> Channel { get; }

        public DeserializeProgram(IImmutableList<string> fileNames, Guid componentUId, IMessageChannel<SuccessfulResult> channel)
        {
            FileNames = fileNames;
            ComponentUId = componentUId;
            Channel = channel;
        }
    }
}
