/*
 * Builds an orchestrator for adding a breakpoint. Unlike its sibling factories, it takes no
 * context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IAddNewBreakpointServiceFactory
{
    IOrchestrator Create();
}
