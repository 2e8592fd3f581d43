/*
 * Clears the debugger's current location and the matching marker in the editor, then replies to
 * the caller. The pivoting step executes RemoveCurrentDebuggerLocation inside a repository update.
 * The repeatable step looks up the presenter for the component and sends it RemoveDebuggerMarker.
 * Completion and failure each send a result on the return channel and then complete the header.
 */
using FunctionalProgramming;
using static FunctionalProgramming.Prelude;

using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.MessageSystem;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.PresenterManager;
using StEditor.Application.Messages.StEditorPresenter;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class RemoveDebuggerLocationService : Orchestrator
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IReplyAgent _presenterManager;
    private readonly IMessageChannel<RemoveDebuggerMarkerResult> _returnChannel;
    private readonly Guid _componentUId;
    private readonly CompletionHeader _header;
    private Option<Exception> _failedReason;

    internal RemoveDebuggerLocationService(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IRepositoryAgent<DebugMode> debugModeRepository,
        IReplyAgent presenterManager,
        IMessageChannel<RemoveDebuggerMarkerResult> returnChannel,
        Guid componentUId,
        CompletionHeader header)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _debugModeRepository = debugModeRepository;
        _presenterManager = presenterManager;
        _returnChannel = returnChannel;
        _componentUId = componentUId;
        _header = header;

        AddPivotingStep("RemoveFromRepository", RemoveFromRepository);
        AddRepeatableStep("RemoveOnEditor", RemoveOnEditor);
    }

    private Task RemoveFromRepository() =>
        _debugModeRepository.Send(new UpdateDebugMode(
            debugMode => debugMode.AsTask().Then(debug =>
            {
                debug.Execute(new RemoveCurrentDebuggerLocation());
            }),
            ContinueSaga,
            ex =>
            {
                // The exception goes to the error handler here and also, through _failedReason,
                // back to the caller as a SystemErrorResult in OnSagaFailed.
                _failedReason = ex;
                return _errorHandler.Send(ex).Then(SagaFailure);
            }));

    /// <summary>
    /// If the presenter manager returns no presenter for the component, no marker message is sent
    /// and the saga still continues.
    /// </summary>
    private Task RemoveOnEditor() =>
        _presenterManager.Ask<IAgent>(new GetPresenterByComponentUId(_componentUId))
            .AsOption()
            .Tap(presenter => presenter.Send(new RemoveDebuggerMarker()))
            .Then(ContinueSaga);

    /// <summary>
    /// The reply is sent on the return channel before _header.Complete runs.
    /// </summary>
    protected override Task OnSagaCompleted()
    {
        return _returnChannel
            .Send(new RemoveDebuggerMarkerResult())
            .AsTask()
            .Then(_header.Complete);
    }

    protected override Task OnSagaFailed()
    {
        return _returnChannel
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(_header.Complete);
    }
}
