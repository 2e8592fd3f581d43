/*
 * Keeps the session's DebugMode aggregate in memory (the last one created) and answers the debug
 * mode repository messages: update it, read its breakpoints, possible breakpoint locations and
 * debugger location, and reset. The queries answer null (None for the debugger location) while
 * no DebugMode exists.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;

namespace StEditor.Application.Infrastructure;

/// <summary>
/// There is no key: one DebugMode at most is held at a time, unlike the component repositories.
/// </summary>
internal sealed class DebugModeRepository : BaseAgent, IRepositoryAgent<DebugMode>
{
    /// <summary>
    /// This is null before the first CreateDebugMode and after ResetRepository. Each query and
    /// Update checks it.
    /// </summary>
    private DebugMode? _debugMode;

    public DebugModeRepository(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        // The given aggregate is stored as is and replaces any earlier one. Unlike Update, this
        // sends none of its recorded events.
        RegisterHandler<CreateDebugMode>(command =>
        {
            _debugMode = command.Aggregate;
            return Task.CompletedTask;
        });
        RegisterHandler<UpdateDebugMode>(Update);
        // Queries read a fresh snapshot, not the live aggregate. A null result means no DebugMode
        // exists, not that there are no breakpoints.
        RegisterHandler<LoadBreakpoints, FList<Breakpoint>?>(_ =>
            Task.FromResult(Snapshot()?.Breakpoints));
        // A component with no breakpoints gives an empty filtered list, which is different from
        // the null returned while no DebugMode exists.
        RegisterHandler<LoadBreakpointsByComponentUId, FList<Breakpoint>?>(query =>
            Task.FromResult(Snapshot()?.Breakpoints.Where(breakpoint => breakpoint.Location.ComponentUId == query.ComponentUId)));
        RegisterHandler<LoadPossibleLocationsByComponentUId, FList<BreakpointLocation>?>(query =>
            Task.FromResult(Snapshot()?.PossibleBreakpointLocations.Where(location => location.ComponentUId == query.ComponentUId)));
        // When there is no DebugMode, the null falls through to default, which for Option is None.
        RegisterHandler<LoadDebuggerLocation, Option<DebuggerLocation>>(_ =>
            Task.FromResult(Snapshot()?.CurrentDebuggerLocation ?? default));
        RegisterHandler<ResetRepository>(command =>
        {
            // After a reset, Update throws "No debug mode has been created" until the next
            // CreateDebugMode.
            _debugMode = null;
            return command.OnReseted.Match(onReseted => onReseted(), () => Task.CompletedTask);
        });
    }

    public Task<DebugMode?> Ask(object query) => Ask<DebugMode>(query);

    private DebugModeSnapshot? Snapshot() => _debugMode?.CreateSnapshot();

    /// <summary>
    /// The order is: apply the update, send the recorded events, clear them in finally, then call
    /// OnSuccess only if nothing threw. For example, Update before any CreateDebugMode throws
    /// InvalidOperationException, which goes to OnFailure. If OnFailure is null, the exception
    /// propagates after the finally block runs.
    /// </summary>
    private async Task Update(UpdateDebugMode command)
    {
        try
        {
            var debugMode = _debugMode ?? throw new InvalidOperationException("No debug mode has been created.");
            await command.Update(debugMode);
            await command.Handler.Match(handler => handler.SendAllRecordedEvents(debugMode), () => Task.CompletedTask);
        }
        catch (Exception ex) when (command.OnFailure is not null)
        {
            await command.OnFailure(ex);
            return;
        }
        finally
        {
            // This clears on success too, because the events have already been sent by then.
            _debugMode?.ClearRecordedEvents();
        }

        await command.OnSuccess();
    }
}
