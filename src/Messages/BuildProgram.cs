/*
 * Request to build the component with ComponentUId, carrying a channel typed for
 * BuildComponentResult replies; the constructor stores both values unchanged.
 */
using System;
using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.Messages;

public class BuildProgram
{
    public IMessageChannel<BuildComponentResult> ReturnChannel { get; }

    public Guid ComponentUId { get; }

    public BuildProgram(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel)
    {
        ReturnChannel = returnChannel;

        ComponentUId = componentUId;
    }
}
