/*
 * Inner breakpoint state that remembers the state it was blocked from, so that ToPrevious can
 * restore it. Breakpoint.DisableDebug uses ToPrevious to drop a block.
 */
namespace StEditor.Application.Domain.DebugMode;

internal sealed class BlockedBreakpoint : BreakpointState
{
    private readonly BreakpointState _previousState;

    public BlockedBreakpoint(BreakpointState previousState)
    {
        this._previousState = previousState;
    }

    internal BreakpointState ToPrevious() => this._previousState;
}
