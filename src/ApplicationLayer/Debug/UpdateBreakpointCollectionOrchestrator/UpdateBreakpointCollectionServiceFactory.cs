/*
 * Holds the shared dependencies and builds an UpdateBreakpointCollectionService for each request,
 * passing in the caller's completion header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.MessageSystem;
using Ninject;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.ApplicationLayer.Debug.UpdateBreakpointCollectionOrchestrator;

internal sealed class UpdateBreakpointCollectionServiceFactory : IUpdateBreakpointCollectionServiceFactory
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly IEventHandler _eventHandler;
    private readonly IReplyAgent _presenterManager;

    /// <summary>
    /// The InjectAgent tag makes the injector supply the PresenterManager agent here rather than
    /// some other IReplyAgent.
    /// </summary>
    public UpdateBreakpointCollectionServiceFactory(IRepositoryAgent<DebugMode> debugModeRepository, IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IEventHandler eventHandler, [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager)
    {
        _debugModeRepository = debugModeRepository;
        _errorHandler = errorHandler;
        _logAgent = logAgent;
        _eventHandler = eventHandler;
        _presenterManager = presenterManager;
    }

    /// <summary>
    /// A new instance is needed for each call because the service keeps per-run state in its
    /// fields: the callbacks, the snapshot and the failure reason.
    /// </summary>
    public IOrchestrator Create(CompletionHeader header) => new UpdateBreakpointCollectionService(_errorHandler, _logAgent, _debugModeRepository, _eventHandler, _presenterManager, header);
}
