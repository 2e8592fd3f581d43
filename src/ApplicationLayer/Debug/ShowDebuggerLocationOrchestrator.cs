/*
 * Runs a three-step saga that shows the stored debugger location in its editor. It loads the
 * location from the debug-mode repository, asks the presenter manager for the editor of that
 * location's component, and tells that editor to show the marker. Each step stores its result in a
 * field that the next step reads, so the order of the steps matters. Both the success and failure
 * endings send a result on the context's channel and then complete its header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;

using EditorModule.MessageSystem;

using FunctionalProgramming;

using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.PresenterManager;
using StEditor.Application.Messages.StEditorPresenter;

using static FunctionalProgramming.Prelude;

namespace StEditor.Application.ApplicationLayer.Debug;

/// <summary>
/// Per-request data for the orchestrator: where the result is sent and the header that is completed
/// afterwards.
/// </summary>
public readonly struct ShowDebuggerLocationOrchestratorContext
{
  public IMessageChannel<SuccessfulResult> ReturnChannel { get; }

  public CompletionHeader Header { get; }

  public ShowDebuggerLocationOrchestratorContext(IMessageChannel<SuccessfulResult> returnChannel, CompletionHeader header)
  {
    ReturnChannel = returnChannel;
    Header = header;
  }

}

internal sealed class ShowDebuggerLocationOrchestrator : Orchestrator
{
  private readonly IRepositoryAgent<DebugMode> _debugModeRepository;

  private readonly IReplyAgent _presenterManager;

  private readonly ShowDebuggerLocationOrchestratorContext _context;

  /// <summary>
  /// Filled in by LoadDebuggerLocation and read by FindEditor.
  /// </summary>
  private Option<DebuggerLocation> _debuggerLocation;
  /// <summary>
  /// Filled in by FindEditor and read by ShowDebuggerLocation.
  /// </summary>
  private Option<IAgent> _presenter;

  public ShowDebuggerLocationOrchestrator(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IRepositoryAgent<DebugMode> debugModeRepository, IReplyAgent presenterManager, ShowDebuggerLocationOrchestratorContext context)
    : base(errorHandler, logAgent)
  {
    _debugModeRepository = debugModeRepository;
    _presenterManager = presenterManager;
    _context = context;

    // The order of the steps is required, because each step unwraps a field that the step before
    // it set.
    _ = AddReadOnlyStep(nameof(LoadDebuggerLocation), LoadDebuggerLocation);
    _ = AddReadOnlyStep(nameof(FindEditor), FindEditor);
    _ = AddPivotingStep(nameof(ShowDebuggerLocation), ShowDebuggerLocation);
  }

  private Task LoadDebuggerLocation()
  {
    return _debugModeRepository
      .Ask<Option<DebuggerLocation>>(new LoadDebuggerLocation())
      .Match(
        location => (_debuggerLocation = location).AsTask()
          .Then(ContinueSaga),
        SagaFailure
      );
  }

  /// <summary>
  /// Uses the ComponentUId of the location loaded in the previous step. If the presenter manager's
  /// reply fails, the saga takes the failure path.
  /// </summary>
  private Task FindEditor()
  {
    return _presenterManager
      .Ask<IAgent>(new GetPresenterByComponentUId(_debuggerLocation.Unwrap().ComponentUId))
      .AsOption()
      .Match(
        presenter => (_presenter = Some(presenter))
          .AsTask()
          .Then(ContinueSaga),
        SagaFailure
      );
  }

  /// <summary>
  /// Sends the show message to the editor found in FindEditor and then continues the saga without
  /// waiting for any reply.
  /// </summary>
  private Task ShowDebuggerLocation()
  {
    return _presenter.Unwrap().Send(new ShowDebuggerLocation())
      .Then(ContinueSaga);
  }

  protected override Task OnSagaCompleted()
  {
    return _context.ReturnChannel
      .Send(SuccessfulResult.Instance)
      .AsTask()
      .Then(() => _context.Header.Complete());
  }

  /// <summary>
  /// Always reports a new InvalidOperationException, so the caller is not told which step failed.
  /// The header is completed only after the result has been sent.
  /// </summary>
  protected override Task OnSagaFailed()
  {
    return _context.ReturnChannel
      .Send(new SystemErrorResult(new InvalidOperationException()))
      .AsTask()
      .Then(() => _context.Header.Complete());
  }
}
