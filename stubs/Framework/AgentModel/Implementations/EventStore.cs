// Stand-in for the outside library AgentModel.Implementations: IEventStore and an in-memory EventStore.
using AgentModel.Contract;
using AgentModel.Messages.EventStore;

namespace AgentModel.Implementations;

/// <summary>Send(AppendSnapshotToStream) appends; Ask(GetLatestSnapshot) answers the stream's last snapshot.</summary>
public interface IEventStore : IReplyAgent
{
}

public sealed class EventStore : BaseAgent, IEventStore
{
    private readonly Dictionary<string, List<object>> _streams = [];

    public EventStore(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        RegisterHandler<AppendSnapshotToStream>(Append);
        RegisterHandler<GetLatestSnapshot, object?>(GetLatest);
    }

    private Task Append(AppendSnapshotToStream message)
    {
        if (!_streams.TryGetValue(message.StreamId, out var stream))
        {
            _streams[message.StreamId] = stream = [];
        }
        stream.Add(message.Snapshot);
        return Task.CompletedTask;
    }

    private Task<object?> GetLatest(GetLatestSnapshot message) =>
        Task.FromResult(_streams.TryGetValue(message.StreamId, out var stream) ? stream[^1] : null);
}
