/*
 * A command carrying a breakpoint to add to the aggregate; it stores the value without checking
 * it.
 */
using AgentModel;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class AddNewBreakpoint : AggregateCommand
    {
        public Breakpoint AddingBreakpoint { get; }

        public AddNewBreakpoint(Breakpoint addingBreakpoint)
        {
            AddingBreakpoint = addingBreakpoint;
        }
    }
}
