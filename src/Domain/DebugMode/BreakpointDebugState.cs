/*
 * Abstract base for the debug-mode wrapper around a breakpoint's inner state. It can only be
 * constructed by subclasses.
 */
namespace StEditor.Application.Domain.DebugMode;

internal abstract class BreakpointDebugState
{
    protected BreakpointDebugState()
    {
    }
}
