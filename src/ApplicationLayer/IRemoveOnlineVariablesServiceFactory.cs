/*
 * Builds the orchestrator that removes online variables for the given context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface IRemoveOnlineVariablesServiceFactory
{
    IOrchestrator Create(RemoveOnlineVariablesContext context);
}
