using System;

namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Request to drop the presenter registered for the given component id.
/// </summary>
public class RemovePresenterByComponentUId
{
    public RemovePresenterByComponentUId(Guid componentUId) => this.ComponentUId = componentUId;

    public Guid ComponentUId { get; } 
}
