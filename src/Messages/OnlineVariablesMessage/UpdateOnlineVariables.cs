/*
 * A message that carries the current online variables as an ImmutableArray. A default array would
 * be stored unchanged, because the constructor checks nothing.
 */
using System.Collections.Immutable;
using EditorModule.Messages.OnlineMode;

namespace StEditor.Application.Messages.OnlineVariablesMessage;

/// <summary>
/// Carries the latest snapshot of online variable values.
/// </summary>
public sealed class UpdateOnlineVariables
{
    public ImmutableArray<OnlineVariable> Variables { get; }

    public UpdateOnlineVariables(ImmutableArray<OnlineVariable> variables)
    {
        Variables = variables;
    }
}
