/*
 * Disabled inner state. Blocking it keeps this instance as the previous state, so ToPrevious
 * brings the disabled state back.
 */
namespace StEditor.Application.Domain.DebugMode;

internal class DisabledBreakpoint : BreakpointState
{
    internal EnabledBreakpoint ToEnabled() => new();
    internal BlockedBreakpoint ToBlocked() => new(this);
}
