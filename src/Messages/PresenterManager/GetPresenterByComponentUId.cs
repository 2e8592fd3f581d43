/*
 * A request to look up a presenter by its component UId.
 */
namespace StEditor.Application.Messages.PresenterManager;

public class GetPresenterByComponentUId
{
    public Guid ComponentUId { get; }

    public GetPresenterByComponentUId(Guid componentUId)
    {
        ComponentUId = componentUId;
    }
}
