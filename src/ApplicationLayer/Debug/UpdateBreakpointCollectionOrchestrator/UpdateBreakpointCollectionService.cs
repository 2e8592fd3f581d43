/*
 * Clears every debugger breakpoint as a three-step saga. It first empties the breakpoint list in
 * the debug-mode repository, then resets breakpoint marks in each affected open editor, then
 * publishes the change. A ConfigureForRemoveAll command must arrive first, because its handler
 * queues the steps and stores the reply callbacks that the completion and failure hooks unwrap.
 * The later steps depend on one piece of shared state: the breakpoint snapshot taken during
 * removal.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.MessageSystem.CommandHeaders;
using FunctionalProgramming;
using Ninject;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using EditorModule.MessageSystem;
using EditorModule.Messages;
using EditorModule.Messages.Events.OnlineMode;
using System.Collections.Immutable;
using UniformResourceName;
using static FunctionalProgramming.Prelude;
using PresenterManager = StEditor.Application.Messages.PresenterManager;
using StEditorPresenter = StEditor.Application.Messages.StEditorPresenter;

namespace StEditor.Application.ApplicationLayer.Debug.UpdateBreakpointCollectionOrchestrator;

internal sealed class UpdateBreakpointCollectionService : Orchestrator
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IEventHandler _eventHandler;
    private readonly IReplyAgent _presenterManager;
    private readonly CompletionHeader _header;

    /// <summary>
    /// Set only by HandleFailure. The failure callback unwraps it, so it must be assigned before
    /// SagaFailure runs.
    /// </summary>
    private Option<Exception> _failedReason;
    /// <summary>
    /// Handle sets both callbacks, and the saga hooks unwrap them, so Handle must run before the
    /// saga ends.
    /// </summary>
    private Option<Func<Task>> _completedFunc;
    private Option<Func<Task>> _failedFunc;
    /// <summary>
    /// Holds the breakpoints as they were before clearing. Remove writes it, and both later steps
    /// read it.
    /// </summary>
    private Option<FList<Breakpoint>> _breakpoints;


    public UpdateBreakpointCollectionService(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IRepositoryAgent<DebugMode> debugModeRepository,
        IEventHandler eventHandler,
        IReplyAgent presenterManager,
        CompletionHeader header)
    : base(errorHandler, logAgent)
    {
        _debugModeRepository = debugModeRepository;
        _eventHandler = eventHandler;
        _presenterManager = presenterManager;
        _header = header;

        RegisterHandler<ConfigureForRemoveAll>(Handle);
    }

    private Task Handle(ConfigureForRemoveAll command)
    {
        _completedFunc = Some<Func<Task>>(() => command.ReturnChannel.Send(new EditorModule.Messages.CommandResults.OnlineMode.RemoveAllBreakpointsResult()).AsTask());
        _failedFunc = Some<Func<Task>>(() => command.ReturnChannel.Send(new SystemErrorResult(_failedReason.Unwrap())).AsTask());

        // The steps run in this order. The two later steps read _breakpoints, which only Remove
        // fills.
        AddPivotingStep("Remove", Remove);
        AddRepeatableStep("UpdateEditors", UpdateEditors);
        AddRepeatableStep("NotifyAboutRemovingBreakpoints", NotifyAboutRemovingBreakpoints);

        return Task.CompletedTask;
    }

    /// <summary>
    /// The snapshot is taken before UpdateBreakpoints([]) runs. If the two were swapped, the
    /// snapshot would be empty and no editor or listener would learn what was removed.
    /// </summary>
    private Task Remove() => _debugModeRepository.Send(new UpdateDebugMode(debugMode =>
        debugMode.AsTask()
            .Then(() => _breakpoints = debugMode.CreateSnapshot().Breakpoints)
            .Then(() => debugMode.Execute(new UpdateBreakpoints([]))),
        ContinueSaga,
        HandleFailure));

    /// <summary>
    /// Resets each component only once. For example, three breakpoints in two components give two
    /// SetBreakpoints([]) messages. Tap runs only when the presenter reply yields a value, so
    /// components without a presenter are skipped.
    /// </summary>
    private Task UpdateEditors() =>
        _breakpoints.Unwrap()
        .Select(breakpoint => breakpoint.Location.ComponentUId)
        .Distinct()
        .ForEach(componentUId => _presenterManager.Ask<IAgent>(new PresenterManager.GetPresenterByComponentUId(componentUId))
            .AsOption()
            .Tap(editor => editor.Send(new StEditorPresenter.SetBreakpoints([]))))
        .Then(ContinueSaga);

    private Task NotifyAboutRemovingBreakpoints()
    {
        // The state-changed event is always sent. The removed-breakpoints event is sent only if at
        // least one enabled breakpoint exists: a snapshot of three with one enabled sends a
        // one-element event, and a snapshot with none enabled sends nothing.
        var removingBreakpoints = new[]
        {
            _eventHandler.Send(new BreakpointsStateChangedEvent()),
            Some(_breakpoints.Unwrap().Aggregate(ImmutableArray<EditorModule.Messages.OnlineMode.Breakpoint>.Empty, (acc, current) =>
            {
                // Only breakpoints in the EnabledDebug state whose current state is
                // EnabledBreakpoint count as removed active breakpoints.
                if (current.State is EnabledDebug { CurrentState : EnabledBreakpoint })
                    return acc.Add(Translator.From(current));
                else 
                    return acc;
            })).Where(enabledBreakpoints => !enabledBreakpoints.IsEmpty)
            .Tap(SendNotificationAboutRemovedEnabledBreakpoints)
        };

        return Task.WhenAll(removingBreakpoints).Then(ContinueSaga);
    }

    #region Orchestrator methods
    /// <summary>
    /// The header is completed on both the success and the failure path, and only after the reply
    /// has been sent.
    /// </summary>
    protected override Task OnSagaCompleted() => _completedFunc.Unwrap()()
        .Then(() => _header.Complete());

    protected override Task OnSagaFailed() => _failedFunc.Unwrap()()
        .Then(() => _header.Complete());

    #endregion

    #region aux

    /// <summary>
    /// Stores the exception first so that the failure callback can wrap it in a SystemErrorResult.
    /// </summary>
    private Task HandleFailure(Exception ex) =>
        (_failedReason = ex).AsTask()
        .Then(SagaFailure);

    private Task SendNotificationAboutRemovedEnabledBreakpoints(ImmutableArray<EditorModule.Messages.OnlineMode.Breakpoint> enabledBreakpoints)
    {
        EnabledBreakpointsRemovedEvent e = new()
        {
            Breakpoints = enabledBreakpoints
        };

        e.SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName);

        return _eventHandler.Send(e);
    }

    #endregion

}
