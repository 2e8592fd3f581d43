/*
 * A request to look up a presenter by its component UId.
 */
namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Query for the presenter registered for the given component id.
/// </summary>
public class GetPresenterByComponentUId
{
    public Guid ComponentUId { get; }

    public GetPresenterByComponentUId(Guid componentUId)
    {
        ComponentUId = componentUId;
    }
}
