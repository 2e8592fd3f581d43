/*
 * A request to remove the presenter registered for one component UId.
 */
namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Request to drop the presenter registered for the given component id.
/// </summary>
public class RemovePresenterByComponentUId
{
    public Guid ComponentUId { get; }

    public RemovePresenterByComponentUId(Guid componentUId)
    {
        ComponentUId = componentUId;
    }
}
