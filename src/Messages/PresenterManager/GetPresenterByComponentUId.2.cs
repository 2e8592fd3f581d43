using System;

namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Query for the presenter registered for the given component id.
/// </summary>
public class GetPresenterByComponentUId
{
    public GetPresenterByComponentUId(Guid componentUId) => this.ComponentUId = componentUId;

    public Guid ComponentUId { get; } 
}
