/*
 * Builds the orchestrator that enables online mode from the given context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface IEnableOnlineModeOrchestratorFactory
{
    IOrchestrator Create(EnableOnlineModeContext context);
}
