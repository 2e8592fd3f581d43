/*
 * Declares a factory for an orchestrator that updates the shown debugger location.
 */
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults.OnlineMode;
using AgentModel.Messages;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IUpdateDebuggerLocationServiceFactory
{
    /// <summary>
    /// Each call takes a channel typed for UpdateDebuggerLocationResult messages, plus the
    /// component id, document range and completion header.
    /// </summary>
    IOrchestrator Create(
        IMessageChannel<UpdateDebuggerLocationResult> returnChannel,
        Guid componentUId,
        DocumentRange range,
        CompletionHeader header);
}
