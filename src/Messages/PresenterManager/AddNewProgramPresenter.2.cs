/*
 * Immutable message for presenting a newly added program. Besides the component id, content,
 * title, file name and optional sender, it carries the program's variables, the available type
 * names and any variable errors. All of these are fixed at construction.
 */
using System;
using System.Collections.Immutable;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;
using AgentModel.Contract;

namespace StEditor.Application.Messages.PresenterManager;

public sealed class AddNewProgramPresenter
{
    public AddNewProgramPresenter(
        Guid componentUId,
        ComponentData content,
        IImmutableList<VariableData> variables,
        IImmutableList<string> typeNames,
        IImmutableList<VariableError> errors,
        string title, 
        string fileName, 
        IAgent? sender = null)
    {
        this.ComponentUId = componentUId;
        this.Sender = sender;
        this.Title = title;
        this.FileName = fileName;
        // The lists are stored as given; the constructor makes no copy of them.
        this.Errors = errors;
        this.TypeNames = typeNames;
        this.Variables = variables;
        this.Content = content;
    }

    public string Title { get; }
    
    public Guid ComponentUId { get; }
    
    public ComponentData Content { get; }
    
    public IImmutableList<VariableData> Variables { get; }
    
    public IImmutableList<string> TypeNames { get; }
    
    public IAgent? Sender { get; }
    
    public IImmutableList<VariableError> Errors { get; }
    
    public string FileName { get; }
}
