/*
 * Starts a service that sends RequestBreakpointsResult messages to the given return channel.
 */
using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults.OnlineMode;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IPollBreakpointsService
{
    Task Start(IMessageChannel<RequestBreakpointsResult> returnChannel);
}
