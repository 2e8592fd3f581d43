/*
 * Builds the orchestrator that removes the breakpoint described by the context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IRemoveBreakpointServiceFactory
{
    IOrchestrator Create(RemoveBreakpointContext context);
}
