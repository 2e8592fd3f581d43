/*
 * Builds the orchestrator that disables online mode for the given context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface IDisableOnlineModeServiceFactory
{
    IOrchestrator Create(DisableOnlineModeContext context);
}
