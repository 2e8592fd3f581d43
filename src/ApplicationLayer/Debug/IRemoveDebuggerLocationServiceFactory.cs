/*
 * Builds the orchestrator that removes the debugger marker for one component. It replies on the
 * given channel and completes the CompletionHeader it is given, just as the breakpoint-clearing
 * factory does.
 */
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults.OnlineMode;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IRemoveDebuggerLocationServiceFactory
{
    IOrchestrator Create(IMessageChannel<RemoveDebuggerMarkerResult> returnChannel, Guid componentUId, CompletionHeader header);
}
