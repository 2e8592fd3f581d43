/*
 * Builds the orchestrator that shows the debugger location for the given context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IShowDebuggerLocationOrchestratorFactory
{
    IOrchestrator Create(ShowDebuggerLocationOrchestratorContext context);
}
