using System.Collections.Immutable;
using EditorModule.Messages.OnlineMode;

namespace StEditor.Application.Messages.OnlineVariablesMessage;

/// <summary>
/// Carries the latest snapshot of online variable values.
/// </summary>
public sealed class UpdateOnlineVariables
{
    public UpdateOnlineVariables(ImmutableArray<OnlineVariable> variables) => this.Variables = variables;
    
    public ImmutableArray<OnlineVariable> Variables { get; }
}
