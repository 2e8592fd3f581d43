/*
 * A message asking the variable editor to drop one variable by UId, carrying an immutable list of
 * variable errors with it.
 */
using System.Collections.Immutable;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Application.Messages.VariableEditorPresenter;

/// <summary>
/// Message to remove one variable from the view, together with the error list that applies after
/// the removal.
/// </summary>
public sealed class RemoveVariable
{
    public Guid VariableUId { get; }
    public IImmutableList<VariableError> VariableErrors { get; }

    internal RemoveVariable(Guid variableUId, IImmutableList<VariableError> variableErrors)
    {
        VariableUId = variableUId;
        VariableErrors = variableErrors;
    }
}
