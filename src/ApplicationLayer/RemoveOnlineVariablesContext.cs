/*
 * Holds the data for one remove-online-variables request: the component whose editor shows the
 * variables, the UIds of the variables to remove, the channel for the result and the completion
 * header.
 */
using AgentModel.Messages;
using EditorModule.MessageSystem;
using FunctionalProgramming;

namespace StEditor.Application.ApplicationLayer;

public readonly struct RemoveOnlineVariablesContext(
    Guid componentUId,
    FList<Guid> variableUIds,
    IMessageChannel<SuccessfulResult> returnChannel,
    CompletionHeader header)
{
    public Guid ComponentUId { get; } = componentUId;
    public FList<Guid> VariableUIds { get; } = variableUIds;
    public IMessageChannel<SuccessfulResult> ReturnChannel { get; } = returnChannel;
    public CompletionHeader Header { get; } = header;
}
