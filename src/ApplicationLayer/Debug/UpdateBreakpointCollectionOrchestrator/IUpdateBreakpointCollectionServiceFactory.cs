/*
 * Declares a factory that creates a breakpoint collection update orchestrator from a completion
 * header alone.
 */
using AgentModel.Implementations.Saga;
using AgentModel.Messages;

namespace StEditor.Application.ApplicationLayer.Debug.UpdateBreakpointCollectionOrchestrator;

public interface IUpdateBreakpointCollectionServiceFactory
{
    IOrchestrator Create(CompletionHeader header);
}
