/*
 * Builds one RemoveDebuggerLocationService per request. The repository, presenter-manager, error
 * and log agents are injected once, and each Create call supplies the reply channel, the component
 * and the completion header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;

using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults.OnlineMode;

using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Messages.DebugModeRepository;

namespace StEditor.Application.ApplicationLayer.Debug;

internal class RemoveDebuggerLocationServiceFactory : IRemoveDebuggerLocationServiceFactory
{
  private IRepositoryAgent<DebugMode> _debugModeRepository;

  private IReplyAgent _presenterManager;

  private IAgent<Exception> _errorHandler;

  private IAgent<LogMessage> _logAgent;

  public RemoveDebuggerLocationServiceFactory(IRepositoryAgent<DebugMode> debugModeRepository, [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager, IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
  {
    _debugModeRepository = debugModeRepository;
    _presenterManager = presenterManager;
    _errorHandler = errorHandler;
    _logAgent = logAgent;
  }

  /// <summary>
  /// Every call returns a new orchestrator that shares the same injected agents. Only the return
  /// channel, component id and header differ between instances, so nothing from one request carries
  /// over to the next.
  /// </summary>
  public IOrchestrator Create(IMessageChannel<RemoveDebuggerMarkerResult> returnChannel, Guid componentUId, CompletionHeader header)
  {
    return new RemoveDebuggerLocationService(_errorHandler, _logAgent, _debugModeRepository, _presenterManager, returnChannel, componentUId, header);
  }
}
