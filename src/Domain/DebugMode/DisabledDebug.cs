/*
 * Holds one breakpoint state and moves it between enabled and disabled; each method returns
 * whether the stored state ended up of the requested kind, and no blocked transition is offered.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using System;

namespace StEditor.Application.Domain.DebugMode
{
    internal sealed class DisabledDebug : BreakpointDebugState
    {
        public BreakpointState CurrentState { get; private set; }

        public DisabledDebug(BreakpointState currentState)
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
        /// Stores the result before testing it, so a state that matched no case and was left
        /// unchanged still returns true when it already is a T.
        /// </summary>
        private bool TransitionTo<T>(Func<BreakpointState, BreakpointState> transition) where T : BreakpointState
            => (CurrentState = transition(CurrentState)) is T;
    }
}
