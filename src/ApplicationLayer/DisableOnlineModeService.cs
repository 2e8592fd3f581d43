/*
 * Leaves online debugging mode as an ordered saga. The first step removes the debugger location
 * and can be rolled back. The breakpoint step is the pivot, and its failure compensates the first
 * step. The three editor steps after it are registered as repeatable. Steps share state through
 * fields: the removed location and the resulting breakpoints are captured inside repository
 * updates for later steps, and the failure is kept for the result. Each outcome sends one result
 * on the context's return channel and then completes its header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using Ninject;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.PresenterManager;
using StEditor.Application.Messages.StEditorPresenter;
using UpdatePossibleBreakpointLocations = StEditor.Application.Domain.DebugMode.Commands.UpdatePossibleBreakpointLocations;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Data for one run: the result goes to ReturnChannel, and Header is completed after the result is
/// sent.
/// </summary>
public readonly struct DisableOnlineModeContext(
    AgentModel.Messages.CompletionHeader header,
    IMessageChannel<DisableOnlineModeResult> returnChannel)
{
    public AgentModel.Messages.CompletionHeader Header { get; } = header;
    public IMessageChannel<DisableOnlineModeResult> ReturnChannel { get; } = returnChannel;
}

internal sealed class DisableOnlineModeService : Orchestrator
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IReplyAgent _presenterManager;
    private readonly DisableOnlineModeContext _context;

    /// <summary>
    /// The location as it was before removal. If it is empty, rollback and marker removal do
    /// nothing.
    /// </summary>
    private Option<DebuggerLocation> _debuggerLocation;
    /// <summary>
    /// Set only inside the pivot step, so it is present when UpdateBreakpointsOnEditors unwraps it.
    /// </summary>
    private Option<FList<Breakpoint>> _currentBreakpoints;
    /// <summary>
    /// Every failure and compensation result unwraps this, so each error path sets it before moving
    /// on.
    /// </summary>
    private Option<Exception> _failedReason;
    
    public DisableOnlineModeService(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IRepositoryAgent<DebugMode> debugModeRepository,
        IReplyAgent presenterManager,
        DisableOnlineModeContext context)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _debugModeRepository = debugModeRepository;
        _presenterManager = presenterManager;
        _context = context;
        
        // Registration order is execution order: the location removal has a rollback, and the
        // steps after the pivot have none.
        AddCompensableStep("RemoveDebuggerLocation", RemoveDebuggerLocation, RollbackRemoveDebuggerLocation);
        AddPivotingStep("DisableBreakpointsDebugState", DisableBreakpointsDebugState);
        AddRepeatableStep("DisableOnlineModeOnEditors",
            () => _presenterManager
                .Send(new DisableOnlineMode())
                .Then(this.ContinueSaga));
        AddRepeatableStep("RemoveDebuggerMarkerOnEditor", RemoveDebuggerMarkerOnEditor);
        AddRepeatableStep("UpdateBreakpointsOnEditors", UpdateBreakpointsOnEditors);
    }

    /// <summary>
    /// The snapshot is read before RemoveCurrentDebuggerLocation runs, so the removed location can
    /// later be restored or its editor marker cleared. A failure here ends the saga through
    /// SagaFailure.
    /// </summary>
    private Task RemoveDebuggerLocation() =>
        _debugModeRepository
            .Send(new UpdateDebugMode(
                debugMode => debugMode
                    .AsTask()
                    .Then(() => _debuggerLocation = debugMode.CreateSnapshot().CurrentDebuggerLocation)
                    .Then(() => debugMode.Execute(new RemoveCurrentDebuggerLocation())),
                this.ContinueSaga,
                ex => (_failedReason = ex)
                    .Tap(e => _errorHandler.Send(e))
                    .Then(SagaFailure)));

    /// <summary>
    /// Restores the captured location by component and line. With nothing captured there is nothing
    /// to undo, and compensation simply continues. A failed restore is reported as a critical
    /// compensation failure.
    /// </summary>
    private Task RollbackRemoveDebuggerLocation() =>
        _debuggerLocation
            .Match(
                async location => await _debugModeRepository
                    .Send(new UpdateDebugMode(
                        debugMode => debugMode
                            .AsTask()
                            .Then(() => debugMode.Execute(new UpdateDebuggerLocation(location.ComponentUId, location.LineNumber))),
                        CompensateSaga,
                        ex => (_failedReason = ex)
                            .Tap(e => _errorHandler.Send(e))
                            .Then(CriticalCompensationFailure))),
                CompensateSaga);

    /// <summary>
    /// The breakpoints are snapshotted after both commands run, so editors receive the disabled
    /// state. A failure starts compensation, which restores the debugger location.
    /// </summary>
    private Task DisableBreakpointsDebugState() =>
        _debugModeRepository
            .Send(new UpdateDebugMode(debugMode => debugMode
                    .AsTask()
                    .Then(() => debugMode.Execute(new DisableBreakpointsDebugState()))
                    .Then(() => debugMode.Execute(new UpdatePossibleBreakpointLocations([])))
                    .Then(() => _currentBreakpoints = debugMode.CreateSnapshot().Breakpoints)!,
                this.ContinueSaga,
                ex => (_failedReason = ex)
                    .Tap(e => _errorHandler.Send(e))
                    .Then(CompensateSaga)));

    /// <summary>
    /// The saga continues whether or not a location was captured and whether or not its editor is
    /// open.
    /// </summary>
    private Task RemoveDebuggerMarkerOnEditor() =>
        _debuggerLocation
            .Tap(location => _presenterManager
                .Ask<IAgent>(new GetPresenterByComponentUId(location.ComponentUId))
                .AsOption()
                .Tap(presenter => presenter.Send(new RemoveDebuggerMarker())))
            .MatchAll(this.ContinueSaga);

    /// <summary>
    /// Groups breakpoints by component and sends each open editor its full set. Editors whose
    /// component has no breakpoints receive nothing.
    /// </summary>
    private Task UpdateBreakpointsOnEditors() =>
        _currentBreakpoints
            .Unwrap()
            .GroupBy(breakpoint => breakpoint.Location.ComponentUId)
            .ForEach(group => _presenterManager
                .Ask<IAgent>(new GetPresenterByComponentUId(group.Key))
                .AsOption()
                .Tap(presenter => presenter.Send(new SetBreakpoints(group
                    .Select(Translator.To)
                    .ToFList()))))
            .Then(this.ContinueSaga);
    
    protected override Task OnSagaCompleted() =>
        _context.ReturnChannel
            .Send(new DisableOnlineModeResult())
            .AsTask()
            .Then(() => _context.Header.Complete());
    
    /// <summary>
    /// Failure, finished compensation and failed compensation all report the recorded exception as
    /// a SystemErrorResult.
    /// </summary>
    protected override Task OnSagaFailed() =>
        _context.ReturnChannel
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _context.Header.Complete());
    
    protected override Task OnCompensationCompleted() =>
        _context.ReturnChannel
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _context.Header.Complete());
    
    protected override Task OnCompensationFailed(string stepName) =>
        _context.ReturnChannel
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _context.Header.Complete());
}
