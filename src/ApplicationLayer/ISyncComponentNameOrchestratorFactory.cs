/*
 * Builds an orchestrator that syncs a component's name. There is one method for each component
 * kind, and all of them share one context type.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface ISyncComponentNameOrchestratorFactory
{
    IOrchestrator CreateForProgram(SyncComponentNameContext context);
    IOrchestrator CreateForFunction(SyncComponentNameContext context);
    IOrchestrator CreateForFunctionBlock(SyncComponentNameContext context);
}
