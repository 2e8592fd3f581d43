/*
 * A request to remove the presenter registered for one component UId.
 */
namespace StEditor.Application.Messages.PresenterManager;

public class RemovePresenterByComponentUId
{
    public Guid ComponentUId { get; }

    public RemovePresenterByComponentUId(Guid componentUId)
    {
        ComponentUId = componentUId;
    }
}
