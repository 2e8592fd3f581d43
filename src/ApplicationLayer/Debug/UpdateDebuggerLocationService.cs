/*
 * Moves the debugger location to a new document range for one component. First it updates the
 * stored debug mode through the repository, then it asks the presenter manager for that
 * component's editor and sends it the new range marker. When the repository update fails, the
 * exception is recorded, passed to the error handler, and returned to the caller. Either ending
 * completes the header after the result is sent.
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
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.PresenterManager;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed partial class UpdateDebuggerLocationService : Orchestrator
{
  private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
  private readonly IAgent<Exception> _errorHandler;
  private readonly IReplyAgent _presenterManager;
  private readonly IMessageChannel<UpdateDebuggerLocationResult> _returnChannel;
  private readonly Guid _componentUId;
  private readonly DocumentRange _range;
  private readonly CompletionHeader _header;
  /// <summary>
  /// Set only in OnUpdateFailed. OnSagaFailed unwraps it to build the error result.
  /// </summary>
  private Option<Exception> _failedReason;

  public UpdateDebuggerLocationService(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IRepositoryAgent<DebugMode> debugModeRepository, [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager, IMessageChannel<UpdateDebuggerLocationResult> returnChannel, Guid componentUId, DocumentRange range, CompletionHeader header)
    : base(errorHandler, logAgent)
  {
    _errorHandler = errorHandler;
    _debugModeRepository = debugModeRepository;
    _presenterManager = presenterManager;
    _returnChannel = returnChannel;
    _componentUId = componentUId;
    _range = range;
    _header = header;

    // The repository is updated before the editor, so the editor never shows a location that the
    // stored state lacks.
    _ = AddPivotingStep(nameof(UpdateInRepository), UpdateInRepository);
    _ = AddRepeatableStep(nameof(UpdateOnEditor), UpdateOnEditor);
  }

  private Task UpdateInRepository()
  {
    // UpdateDebugMode takes the change to apply, a callback for success and a callback for
    // failure. ContinueSaga is the success callback that moves the saga on to UpdateOnEditor.
    return _debugModeRepository.Send(new UpdateDebugMode(SetDebugMode, ContinueSaga, OnUpdateFailed));
  }

  /// <summary>
  /// If no editor is open for the component, the option is empty and Tap sends nothing. The saga
  /// still continues and reports success.
  /// </summary>
  private Task UpdateOnEditor()
  {
    return _presenterManager
      .Ask<IAgent>(new GetPresenterByComponentUId(_componentUId))
      .AsOption()
      .Tap(presenter => presenter.Send(new Messages.StEditorPresenter.UpdateDocumentRangeMarker(_range)))
      .Then(ContinueSaga);
  }

  protected override Task OnSagaCompleted()
  {
    return _returnChannel.Send(new UpdateDebuggerLocationResult()).AsTask()
      .Then(_header.Complete);
  }

  protected override Task OnSagaFailed()
  {
    return _returnChannel.Send(new SystemErrorResult(_failedReason.Unwrap())).AsTask()
      .Then(_header.Complete);
  }

  /// <summary>
  /// Passes the loaded DebugMode to ApplyDebuggerLocation. This is the change that the repository
  /// applies inside UpdateDebugMode.
  /// </summary>
  private Task SetDebugMode(DebugMode debugMode)
  {
    return debugMode.AsTask()
      .Then(ApplyDebuggerLocation);
  }

  /// <summary>
  /// Stores the exception before calling SagaFailure, so that OnSagaFailed can read it when it
  /// builds the SystemErrorResult.
  /// </summary>
  private Task OnUpdateFailed(Exception ex)
  {
    return (_failedReason = ex).AsTask()
      .Then(_ => _errorHandler.Send(ex))
      .Then(SagaFailure);
  }
}
