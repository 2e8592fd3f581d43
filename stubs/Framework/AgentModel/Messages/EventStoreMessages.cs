// Stand-in for the outside library AgentModel.Messages.EventStore: the event store's messages.
namespace AgentModel.Messages.EventStore;

/// <summary>Asks for the last snapshot appended to the stream (null when there is none).</summary>
public sealed record GetLatestSnapshot(string StreamId);

/// <summary>Appends a snapshot to the stream.</summary>
public sealed record AppendSnapshotToStream(string StreamId, object Snapshot);
