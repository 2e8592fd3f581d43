/*
 * Immutable message for presenting a newly added function, whose content includes a return value.
 * It carries the component id, title, file name and an optional sending agent.
 */
using System;
using StEditor.Application.BoundaryObjects;
using AgentModel.Contract;

namespace StEditor.Application.Messages.PresenterManager;

public sealed class AddNewFunctionPresenter
{
    public AddNewFunctionPresenter(
        Guid componentUId, ComponentDataWithReturnValue content, string title, string fileName, IAgent? sender = null)
    {
        this.ComponentUId = componentUId;
        this.Sender = sender;
        this.Title = title;
        this.FileName = fileName;
        this.Content = content;
    }

    public string Title { get; }
    
    public Guid ComponentUId { get; }
    
    public ComponentDataWithReturnValue Content { get; }
    
    /// <summary>
    /// Null when the constructor's optional sender argument is left out.
    /// </summary>
    public IAgent? Sender { get; }
    
    public string FileName { get; }
}
