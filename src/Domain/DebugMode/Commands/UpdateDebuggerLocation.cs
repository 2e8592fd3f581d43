/*
 * A command giving a debugger position as a component identifier plus a line number, with no
 * offset and no range check.
 */
using AgentModel;
using System;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class UpdateDebuggerLocation : AggregateCommand
    {
        public Guid ComponentUId { get; }
        public int LineNumber { get; }

        public UpdateDebuggerLocation(Guid componentUId, int lineNumber)
        {
            ComponentUId = componentUId;
            LineNumber = lineNumber;
        }
    }
}
