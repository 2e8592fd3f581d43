/*
 * A command carrying a whole list of breakpoints, unlike the component-scoped variant, which also
 * names a component identifier.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class UpdateBreakpoints : AggregateCommand
    {
        public FList<Breakpoint> Breakpoints { get; }

        public UpdateBreakpoints(FList<Breakpoint> breakpoints)
        {
            Breakpoints = breakpoints;
        }
    }
}
