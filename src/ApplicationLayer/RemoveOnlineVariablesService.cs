/*
 * Removes online variables from the editor of one component as a two-step saga: it asks the
 * presenter manager for the component's editor, then sends that editor RemoveOnlineVariables with
 * the context's variable UIds. Success answers SuccessfulResult on the context's channel; a closed
 * editor or a failing step answers SystemErrorResult. The header is completed after the answer.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Messages.OnlineVariablesMessage;
using StEditor.Application.Messages.PresenterManager;
using static FunctionalProgramming.Prelude;

namespace StEditor.Application.ApplicationLayer;

internal sealed class RemoveOnlineVariablesService : Orchestrator
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IReplyAgent _presenterManager;
    private readonly RemoveOnlineVariablesContext _context;

    /// <summary>
    /// Filled in by FindEditor and read by RemoveOnlineVariables.
    /// </summary>
    private Option<IAgent> _presenter;
    private Option<Exception> _failedReason;

    public RemoveOnlineVariablesService(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IReplyAgent presenterManager,
        RemoveOnlineVariablesContext context)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _presenterManager = presenterManager;
        _context = context;

        AddReadOnlyStep(nameof(FindEditor), FindEditor);
        AddPivotingStep(nameof(RemoveOnlineVariables), RemoveOnlineVariables);
    }

    private Task FindEditor() =>
        TryCatch(() => _presenterManager
                .Ask<IAgent>(new GetPresenterByComponentUId(_context.ComponentUId))
                .AsOption()
                .Then(presenter => (_presenter = presenter.ThrowIfNone<InvalidOperationException>()).AsTask())
                .Then(ContinueSaga))
            .MatchError(HandleFailure);

    private Task RemoveOnlineVariables() =>
        TryCatch(() => _presenter.Unwrap()
                .Send(new Messages.OnlineVariablesMessage.RemoveOnlineVariables(_context.VariableUIds))
                .Then(ContinueSaga))
            .MatchError(HandleFailure);

    private Task HandleFailure(Exception ex)
        => (_failedReason = ex)
            .Tap(e => _errorHandler.Send(e))
            .Then(SagaFailure);

    protected override Task OnSagaCompleted() =>
        _context.ReturnChannel
            .Send(SuccessfulResult.Instance)
            .AsTask()
            .Then(() => _context.Header.Complete());

    protected override Task OnSagaFailed() =>
        _context.ReturnChannel
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _context.Header.Complete());
}
