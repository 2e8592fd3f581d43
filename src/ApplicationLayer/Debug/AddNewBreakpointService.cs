/*
 * Adds one breakpoint to the stored debug state and then announces it. A configure message,
 * offline or online, records the breakpoint data and editor URN and registers two steps: a
 * pivoting step that builds the breakpoint and executes AddNewBreakpoint inside a repository
 * update, and a repeatable notify step. Offline breakpoints get a DisabledDebug state and online
 * ones an EnabledDebug state, which decides whether other plugins hear of an enabled breakpoint.
 * Any failure is stored in _failedReason and handed to the error handler when the saga fails.
 */
using System.Collections.Immutable;
using FunctionalProgramming;
using static FunctionalProgramming.Prelude;

using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.MessageSystem;
using EditorModule.Messages.Events.OnlineMode;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.StEditorPresenter;
using Breakpoint = EditorModule.Messages.OnlineMode.Breakpoint;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class AddNewBreakpointService : Orchestrator
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IEventHandler _eventHandler;
    /// <summary>
    /// _breakpointData and _editorUrn stay none until a configure message arrives. _breakpoint is
    /// set inside the repository update and read later by the notify step, so it stays none if that
    /// update never ran.
    /// </summary>
    private Option<BreakpointData> _breakpointData;
    private Option<Domain.DebugMode.Breakpoint> _breakpoint;
    private Option<UniformResourceName.Urn> _editorUrn;
    /// <summary>
    /// Set on every failure path before SagaFailure is called, because OnSagaFailed unwraps it.
    /// </summary>
    private Option<Exception> _failedReason;

    public AddNewBreakpointService(
        IRepositoryAgent<DebugMode> debugModeRepository,
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IEventHandler eventHandler)
        : base(errorHandler, logAgent)
    {
        _debugModeRepository = debugModeRepository;
        _errorHandler = errorHandler;
        _eventHandler = eventHandler;

        // The constructor schedules no steps. They are added only when one of these configure
        // messages is handled, and each handled message registers the add step followed by the
        // notify step.
        RegisterHandler<ConfigureForOfflineMode>(Handle);
        RegisterHandler<ConfigureForOnlineMode>(Handle);
    }

    private Task Handle(ConfigureForOfflineMode c)
    {
        _breakpointData = c.Data;
        _editorUrn = c.EditorUrn;

        AddPivotingStep(
            "AddNewBreakpointOfOfflineMode",
            AddNewBreakpointOfOfflineMode
        );

        AddRepeatableStep(
            "NotifyAboutAddingBreakpoint",
            NotifyAboutAddingBreakpoint
        );
        return Task.CompletedTask;
    }

    private Task Handle(ConfigureForOnlineMode c)
    {
        _breakpointData = c.Data;
        _editorUrn = c.EditorUrn;

        AddPivotingStep(
            "AddNewBreakpointOfOnlineMode",
            AddNewBreakpointOfOnlineMode
        );

        AddRepeatableStep(
            "NotifyAboutAddingBreakpoint",
            NotifyAboutAddingBreakpoint
        );
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Pairs the continue callback with a failure callback that records the exception first. With
    /// breakpoint data present, the repository receives a function that builds the breakpoint from
    /// the component id, line number and offset. That function wraps the translated state in
    /// DisabledDebug and executes AddNewBreakpoint on the loaded DebugMode. Without data the saga
    /// fails with an InvalidOperationException.
    /// </summary>
    private Task AddNewBreakpointOfOfflineMode() =>
        Some(
                (ContinueSaga: Fun(ContinueSaga), 
                    SagaFailure: Fun<Exception, Task>(ex => { _failedReason = ex; return SagaFailure(); })
                )
            )
            .Tap(handlers =>
                _breakpointData.Match(
                    breakpointData =>
                        _debugModeRepository.Send(new UpdateDebugMode(
                            debug => debug.AsTask().Then(debugMode =>
                            {
                                _breakpoint = new Domain.DebugMode.Breakpoint(
                                    new BreakpointLocation(
                                        breakpointData.ComponentUId,
                                        breakpointData.LineNumber,
                                        breakpointData.Offset),
                                    new DisabledDebug(
                                        Translator.From(breakpointData.State)),
                                    breakpointData.FileName);
                                

                                return _breakpoint.Tap(breakpoint =>
                                {
                                    debugMode.Execute(new AddNewBreakpoint(breakpoint));
                                });
                            }),
                            handlers.ContinueSaga,
                            ex => handlers.SagaFailure(ex))),

                    () =>
                        handlers.SagaFailure(new InvalidOperationException())
                )
            );
            
    /// <summary>
    /// Matches the offline step except that the translated state is wrapped in EnabledDebug. That
    /// wrapper is what lets NotifyAboutAddingBreakpoint publish an enabled-breakpoint event for it.
    /// </summary>
    private Task AddNewBreakpointOfOnlineMode() =>
        Some(
                (ContinueSaga: Fun(ContinueSaga), 
                    SagaFailure: Fun<Exception, Task>(ex => { _failedReason = ex; return SagaFailure(); })
                )
            )
            .Tap(handlers =>
                _breakpointData.Match(
                    breakpointData =>
                        _debugModeRepository.Send(new UpdateDebugMode(
                            debug => debug.AsTask().Then(debugMode =>
                            {
                                _breakpoint = new Domain.DebugMode.Breakpoint(
                                    new BreakpointLocation(
                                        breakpointData.ComponentUId,
                                        breakpointData.LineNumber,
                                        breakpointData.Offset),
                                    new EnabledDebug(
                                        Translator.From(breakpointData.State)),
                                    breakpointData.FileName);
                                

                                return _breakpoint.Tap(breakpoint =>
                                {
                                    debugMode.Execute(new AddNewBreakpoint(breakpoint));
                                });
                            }),
                            handlers.ContinueSaga,
                            ex => handlers.SagaFailure(ex))),

                    () =>
                        handlers.SagaFailure(new InvalidOperationException())
                )
            );
    
    /// <summary>
    /// BreakpointsStateChangedEvent is always sent. EnabledBreakpointsAddedEvent is sent only when
    /// the breakpoint exists, is EnabledDebug and has CurrentState EnabledBreakpoint. An offline
    /// breakpoint, or an online one in any other inner state, therefore produces only the general
    /// event. Both sends are awaited together before the saga continues.
    /// </summary>
    private Task NotifyAboutAddingBreakpoint() =>
        Task.WhenAll(
                _eventHandler.Send(new BreakpointsStateChangedEvent()),

                _breakpoint
                    .Where(breakpoint =>
                        breakpoint.State is EnabledDebug
                        {
                            // The property pattern needs both the wrapper type and the inner state
                            // to match, so a breakpoint that is EnabledDebug but not
                            // EnabledBreakpoint is filtered out.
                            CurrentState: EnabledBreakpoint
                        })
                    .Tap(breakpoint =>
                        _eventHandler.Send(
                            new EnabledBreakpointsAddedEvent
                            {
                                Breakpoints = ImmutableArray.Create(
                                    Translator.From(breakpoint)), 
                                SenderPluginUrn = _editorUrn.Unwrap() 
                            }))
            )
            .Then(ContinueSaga);
    
    protected override Task OnSagaCompleted()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Forwards the recorded exception to the error handler; completion has no further work.
    /// </summary>
    protected override Task OnSagaFailed()
    {
        return _errorHandler.Send(_failedReason.Unwrap());
    }
}
