/*
 * Creates ShowDebuggerLocationOrchestrator instances from four injected agents. The presenter
 * manager is chosen by the InjectAgent attribute. Callers pass only the per-request context that
 * holds the reply channel and the header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;

using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class ShowDebuggerLocationOrchestratorFactory : IShowDebuggerLocationOrchestratorFactory
{
  private readonly IAgent<Exception> _errorHandler;

  private readonly IAgent<LogMessage> _logAgent;
  private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
  private readonly IReplyAgent _presenterManager;

  public ShowDebuggerLocationOrchestratorFactory(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IRepositoryAgent<DebugMode> debugModeRepository, [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager)
  {
    _errorHandler = errorHandler;
    _logAgent = logAgent;
    _debugModeRepository = debugModeRepository;
    _presenterManager = presenterManager;
  }

  /// <summary>
  /// Every call builds a separate orchestrator, so the location and presenter fields of one request
  /// are never shared with another.
  /// </summary>
  public IOrchestrator Create(ShowDebuggerLocationOrchestratorContext context)
  {
    return new ShowDebuggerLocationOrchestrator(
      _errorHandler,
      _logAgent,
      _debugModeRepository,
      _presenterManager,
      context
    );
  }
}
