/*
 * Builds one UpdateDebuggerLocationService for each location update. It keeps the shared
 * repository, presenter-manager, error and log agents from construction. It pairs them with the
 * caller's reply channel, component id, new document range and completion header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;

using EditorModule.MessageSystem;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.CommandResults.OnlineMode;

using FunctionalProgramming;

using StEditor.Application.Domain.DebugMode;

using static FunctionalProgramming.Prelude;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class UpdateDebuggerLocationServiceFactory : IUpdateDebuggerLocationServiceFactory
{
  private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
  private readonly IReplyAgent _presenterManager;
  private readonly IAgent<Exception> _errorHandler;
  private readonly IAgent<LogMessage> _logAgent;

  /// <summary>
  /// The InjectAgent attribute makes the container supply the presenter-manager agent rather than
  /// some other IReplyAgent. That agent is used later to find the editor of a component.
  /// </summary>
  public UpdateDebuggerLocationServiceFactory(IRepositoryAgent<DebugMode> debugModeRepository, [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager, IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
  {
    _debugModeRepository = debugModeRepository;
    _presenterManager = presenterManager;
    _errorHandler = errorHandler;
    _logAgent = logAgent;
  }

  /// <summary>
  /// The arguments are passed to the service constructor in a different order from this method's
  /// parameters: the error handler and log agent come first, as the base Orchestrator needs them.
  /// </summary>
  public IOrchestrator Create(IMessageChannel<UpdateDebuggerLocationResult> returnChannel, Guid componentUId, DocumentRange range, CompletionHeader header)
  {
    return new UpdateDebuggerLocationService(_errorHandler, _logAgent, _debugModeRepository, _presenterManager, returnChannel, componentUId, range, header);
  }
}
