/*
 * Carries the channel on which the result of removing all breakpoints is returned.
 */
using AgentModel.Messages;

using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults.OnlineMode;

namespace StEditor.Application.ApplicationLayer.Debug.UpdateBreakpointCollectionOrchestrator;

public sealed record ConfigureForRemoveAll(
  IMessageChannel<RemoveAllBreakpointsResult> ReturnChannel
);
