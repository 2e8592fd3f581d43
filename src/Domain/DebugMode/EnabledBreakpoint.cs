/*
 * An enabled breakpoint state that produces a new disabled state or a blocked state built around
 * this instance.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Domain.DebugMode
{
    internal class EnabledBreakpoint : BreakpointState
    {
        internal DisabledBreakpoint ToDisabled()
            => new DisabledBreakpoint();

        internal BlockedBreakpoint ToBlocked()
            => new BlockedBreakpoint(this);

    }
}
