/*
 * Abstract base for a breakpoint's inner state, such as blocked or disabled. Only subclasses can
 * create it.
 */
namespace StEditor.Application.Domain.DebugMode;

internal abstract class BreakpointState
{
    protected BreakpointState()
    {
    }
}
