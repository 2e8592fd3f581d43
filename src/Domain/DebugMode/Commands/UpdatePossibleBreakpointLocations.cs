/*
 * A command carrying a list of breakpoint locations rather than breakpoints, so it holds positions
 * without any enabled or disabled state.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class UpdatePossibleBreakpointLocations : AggregateCommand
    {
        public FList<BreakpointLocation> Locations { get; }

        public UpdatePossibleBreakpointLocations(FList<BreakpointLocation> locations)
        {
            Locations = locations;
        }
    }
}
