using System.Collections.Immutable;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Application.Messages;

/// <summary>
/// Message that replaces the shown variable errors with the given list.
/// </summary>
public sealed class UpdateErrors
{
	internal UpdateErrors(IImmutableList<VariableError> errors)
	{
		this.Errors = errors;
	}

	public IImmutableList<VariableError> Errors { get; }
}
