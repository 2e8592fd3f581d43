/*
 * Immutable data passed to the user interface for one breakpoint: its line, offset, display state,
 * owning component and file name. The constructor takes the state before the component identifier.
 */
using System;

namespace StEditor.Application.BoundaryObjects
{
    public sealed class BreakpointData
    {
        public int LineNumber { get; }
        public int Offset { get; }
        public Guid ComponentUId { get; }
        public BreakpointDisplayState State { get; }
        public string FileName { get; }

        public BreakpointData(int lineNumber, int offset, BreakpointDisplayState state, Guid componentUId, string fileName)
        {
            LineNumber = lineNumber;
            Offset = offset;
            State = state;
            ComponentUId = componentUId;
            FileName = fileName;
        }
    }
}
