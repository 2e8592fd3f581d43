/*
 * A debug mode repository request about breakpoints, keyed by one component UId.
 */
namespace StEditor.Application.Messages.DebugModeRepository;

internal sealed class LoadBreakpointsByComponentUId
{
    public Guid ComponentUId { get; }

    public LoadBreakpointsByComponentUId(Guid componentUId)
    {
        ComponentUId = componentUId;
    }
}
