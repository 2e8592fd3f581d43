// Stand-in for the outside library EditorModule.MessageSystem: an in-memory reply channel.
using System.Threading.Channels;

namespace EditorModule.MessageSystem;

/// <summary>
/// Keeps everything sent on it (results and errors) in order. Received lists them all;
/// Next() waits for the next message not yet taken by an earlier Next().
/// </summary>
public sealed class MessageChannel<T> : IMessageChannel<T>
{
    private readonly object _gate = new();
    private readonly List<object> _received = [];
    private readonly Channel<object> _unread = Channel.CreateUnbounded<object>();

    public IReadOnlyList<object> Received
    {
        get
        {
            lock (_gate)
            {
                return _received.ToArray();
            }
        }
    }

    public ValueTask Send(T result) => Record(result!);

    public ValueTask Send(SystemErrorResult error) => Record(error);

    public ValueTask Send(UserProjectErrorResult error) => Record(error);

    public ValueTask SendError(Exception error) => Record(new SystemErrorResult(error));

    public Task<object> Next() => _unread.Reader.ReadAsync().AsTask();

    private ValueTask Record(object message)
    {
        lock (_gate)
        {
            _received.Add(message);
            _unread.Writer.TryWrite(message);
        }

        return ValueTask.CompletedTask;
    }
}
