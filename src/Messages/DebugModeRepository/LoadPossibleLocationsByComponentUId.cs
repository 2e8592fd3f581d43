/*
 * A debug mode repository request about possible locations, keyed by one component UId.
 */
namespace StEditor.Application.Messages.DebugModeRepository;

internal class LoadPossibleLocationsByComponentUId
{
    public Guid ComponentUId { get; }

    public LoadPossibleLocationsByComponentUId(Guid componentUId)
    {
        ComponentUId = componentUId;
    }
}
