/*
 * A message that carries the UIds of the online variables to remove, as an FList.
 */
using FunctionalProgramming;

namespace StEditor.Application.Messages.OnlineVariablesMessage;

public class RemoveOnlineVariables
{
    public FList<Guid> VariableUIds { get; }

    public RemoveOnlineVariables(FList<Guid> variableUIds)
    {
        VariableUIds = variableUIds;
    }
}
