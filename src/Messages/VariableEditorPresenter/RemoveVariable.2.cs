using System;
using System.Collections.Immutable;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Application.Messages.VariableEditorPresenter;

/// <summary>
/// Message to remove one variable from the view, together with the error list that applies after
/// the removal.
/// </summary>
public sealed class RemoveVariable
{
    internal RemoveVariable(Guid variableUId, IImmutableList<VariableError> variableErrors)
    {
        this.VariableUId = variableUId;
        this.VariableErrors = variableErrors;
    }

    public Guid VariableUId { get; }
    
    public IImmutableList<VariableError> VariableErrors { get; }
}
