/*
 * Removes one breakpoint from the stored debug state and then announces the change. The context
 * fixes the target at construction, and the constructor registers the pivoting removal step
 * followed by the repeatable notify step. A removal failure is kept in _failedReason and passed to
 * the error handler when the saga fails. Notification sends a general change event and, in online
 * mode only, an enabled-breakpoints-removed event.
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
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class RemoveBreakpointService : Orchestrator
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IEventHandler _eventHandler;
    private readonly RemoveBreakpointContext _context;
    private Option<Exception> _failedReason;

    public RemoveBreakpointService(
        IRepositoryAgent<DebugMode> debugModeRepository,
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IEventHandler eventHandler,
        RemoveBreakpointContext context)
        : base(errorHandler, logAgent)
    {
        _debugModeRepository = debugModeRepository;
        _errorHandler = errorHandler;
        _eventHandler = eventHandler;
        _context = context;

        AddPivotingStep("RemoveBreakpoint", RemoveBreakpoint);
        AddRepeatableStep("NotifyAboutRemovingBreakpoint", NotifyAboutRemovingBreakpoint);
    }

    /// <summary>
    /// The breakpoint is identified only by component id, line number and offset. The data's state
    /// and file name play no part in finding it.
    /// </summary>
    private Task RemoveBreakpoint() =>
        _debugModeRepository.Send(new UpdateDebugMode(
            debug => debug.AsTask().Then(debugMode =>
            {
                debugMode.Execute(
                    new RemoveBreakpoint(new BreakpointLocation(
                        _context.Breakpoint.ComponentUId,
                        _context.Breakpoint.LineNumber,
                        _context.Breakpoint.Offset)));
            }),
            ContinueSaga,
            ex =>
            {
                // Recorded before SagaFailure so that OnSagaFailed has an exception to unwrap.
                _failedReason = ex;
                return SagaFailure();
            })
        );

    /// <summary>
    /// Some() filtered on IsOnlineModeEnabled acts as a conditional. When offline, the
    /// removed-event is skipped and only BreakpointsStateChangedEvent goes out.
    /// </summary>
    private Task NotifyAboutRemovingBreakpoint() =>
        Task.WhenAll(
                _eventHandler.Send(new BreakpointsStateChangedEvent()),

                Some()
                    .Where(_ => _context.IsOnlineModeEnabled)
                    .Tap(_ =>
                        _eventHandler.Send(
                            new EnabledBreakpointsRemovedEvent
                            {
                                Breakpoints = ImmutableArray.Create(
                                    Translator.From(_context.Breakpoint)),
                                SenderPluginUrn = _context.PluginUrn
                            })
                    )
            )
            .Then(ContinueSaga);

    protected override Task OnSagaCompleted()
    {
        return Task.CompletedTask;
    }

    protected override Task OnSagaFailed()
    {
        return _errorHandler.Send(_failedReason.Unwrap());
    }
}
