/*
 * A message that carries where breakpoints may be placed, as two separate lists of line numbers
 * and offsets. The constructor does not check that the two lists have the same length.
 */
using FunctionalProgramming;

namespace StEditor.Application.Messages.StEditorPresenter;

public sealed class UpdatePossibleBreakpointLocations
{
    public FList<int> LineNumbers { get; }
    public FList<int> Offsets { get; }

    public UpdatePossibleBreakpointLocations(FList<int> lineNumbers, FList<int> offsets)
    {
        LineNumbers = lineNumbers;
        Offsets = offsets;
    }
}
