/*
 * Holds one breakpoint state and moves it between enabled, disabled and blocked; each transition
 * calls the current state's own conversion method and returns whether the stored state is now the
 * requested kind.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using System;

namespace StEditor.Application.Domain.DebugMode
{
    internal sealed class EnabledDebug : BreakpointDebugState
    {
        public BreakpointState CurrentState { get; private set; }

        public EnabledDebug(BreakpointState currentState)
        {
            CurrentState = currentState;
        }

        public bool ToEnabled()
            => TransitionTo<EnabledBreakpoint>(currentState =>
                currentState is DisabledBreakpoint disabledState ? disabledState.ToEnabled() : currentState);

        public bool ToDisabled()
            => TransitionTo<DisabledBreakpoint>(currentState =>
                currentState is EnabledBreakpoint enabledState ? enabledState.ToDisabled() : currentState);

        /// <summary>
        /// Both enabled and disabled states can become blocked; any other state is kept as it is.
        /// </summary>
        public bool ToBlocked()
            => TransitionTo<BlockedBreakpoint>(currentState =>
                currentState is EnabledBreakpoint enabledState ? enabledState.ToBlocked() :
                currentState is DisabledBreakpoint disabledState ? disabledState.ToBlocked() :
                currentState);

        /// <summary>
        /// Assigns first and tests after, so a state that matched no case still returns true if it
        /// already is a T.
        /// </summary>
        private bool TransitionTo<T>(Func<BreakpointState, BreakpointState> transition) where T : BreakpointState
            => (CurrentState = transition(CurrentState)) is T;
    }
}
