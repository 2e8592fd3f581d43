/*
 * Builds a new disable-online-mode orchestrator for each request from injected dependencies it
 * holds. Because every call creates a separate instance, each run keeps its own captured location,
 * breakpoints and failure reason.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using Ninject;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.ApplicationLayer;

internal sealed class DisableOnlineModeServiceFactory : IDisableOnlineModeServiceFactory
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IReplyAgent _presenterManager;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    
    public DisableOnlineModeServiceFactory(
        IRepositoryAgent<DebugMode> debugModeRepository,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent)
    {
        _debugModeRepository = debugModeRepository;
        _presenterManager = presenterManager;
        _errorHandler = errorHandler;
        _logAgent = logAgent;
    }
    
    public IOrchestrator Create(DisableOnlineModeContext context)
    {
        return new DisableOnlineModeService(_errorHandler, _logAgent, _debugModeRepository, _presenterManager, context);
    }
}
