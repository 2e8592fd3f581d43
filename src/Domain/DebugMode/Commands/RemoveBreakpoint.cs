/*
 * A command that names the breakpoint to remove by its location, not by a breakpoint object.
 */
using AgentModel;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class RemoveBreakpoint : AggregateCommand
    {
        public BreakpointLocation Location { get; }

        public RemoveBreakpoint(BreakpointLocation location)
        {
            Location = location;
        }
    }
}
