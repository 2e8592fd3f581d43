/*
 * A message that hands the editor presenter the list of breakpoints to set, as an FList of
 * BreakpointData.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Messages.StEditorPresenter;

public sealed class SetBreakpoints
{
    public FList<BreakpointData> Breakpoints { get; }

    public SetBreakpoints(FList<BreakpointData> breakpoints)
    {
        Breakpoints = breakpoints;
    }
}
