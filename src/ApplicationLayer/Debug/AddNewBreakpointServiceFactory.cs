/*
 * Creates a fresh AddNewBreakpointService on each call from the repository, error handler, log
 * agent and event handler it was given. Each orchestrator keeps its own breakpoint and failure
 * fields, so separate adds do not share them. The log agent is held only to hand to the service's
 * base class.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class AddNewBreakpointServiceFactory : IAddNewBreakpointServiceFactory
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly IEventHandler _eventHandler;

    public AddNewBreakpointServiceFactory(
        IRepositoryAgent<DebugMode> debugModeRepository,
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IEventHandler eventHandler)
    {
        _debugModeRepository = debugModeRepository;
        _errorHandler = errorHandler;
        _logAgent = logAgent;
        _eventHandler = eventHandler;
    }

    public IOrchestrator Create()
        => new AddNewBreakpointService(_debugModeRepository, _errorHandler, _logAgent, _eventHandler);
}
