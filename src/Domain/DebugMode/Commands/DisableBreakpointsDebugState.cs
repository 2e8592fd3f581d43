/*
 * A command with no data; its type alone identifies the request.
 */
using AgentModel;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class DisableBreakpointsDebugState : AggregateCommand
    {
    }
}
