/*
 * Builds a RemoveBreakpointService for each removal from shared dependencies plus the caller's
 * RemoveBreakpointContext. Unlike the add factory, this one receives the target breakpoint at
 * creation, so the service's steps are already registered when it is returned.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class RemoveBreakpointServiceFactory : IRemoveBreakpointServiceFactory
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly IEventHandler _eventHandler;

    public RemoveBreakpointServiceFactory(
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

    public IOrchestrator Create(RemoveBreakpointContext context)
        => new RemoveBreakpointService(_debugModeRepository, _errorHandler, _logAgent, _eventHandler, context);
}
