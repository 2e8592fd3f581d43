/*
 * Immutable message with what is needed to present a newly added function block: its component id,
 * content, title and file name. It also carries an optional sending agent.
 */
using System;
using StEditor.Application.BoundaryObjects;
using AgentModel.Contract;

namespace StEditor.Application.Messages.PresenterManager;

public sealed class AddNewFunctionBlockPresenter
{
    public AddNewFunctionBlockPresenter(
        Guid componentUId, ComponentData content, string title, string fileName, IAgent? sender = null)
    {
        this.ComponentUId = componentUId;
        this.Sender = sender;
        this.Title = title;
        this.FileName = fileName;
        this.Content = content;
    }

    public string Title { get; }
    
    public Guid ComponentUId { get; }
    
    public ComponentData Content { get; }
    
    /// <summary>
    /// Null when the constructor's optional sender argument is left out.
    /// </summary>
    public IAgent? Sender { get; }
    
    public string FileName { get; }
}
