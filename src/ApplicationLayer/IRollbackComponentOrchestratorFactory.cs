/*
 * Builds a rollback orchestrator for each kind of component. All three methods take the same
 * RollbackComponentContext.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface IRollbackComponentOrchestratorFactory
{
    IOrchestrator CreateForProgram(RollbackComponentContext context);
    IOrchestrator CreateForFunction(RollbackComponentContext context);
    IOrchestrator CreateForFunctionBlock(RollbackComponentContext context);
}
