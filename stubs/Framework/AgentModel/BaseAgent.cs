// Stand-in for the outside library AgentModel: BaseAgent, the mailbox every agent is built on.
using AgentModel.Contract;

namespace AgentModel;

/// <summary>
/// A mailbox: messages are handled one at a time in arrival order. Send completes when the message
/// is queued; Ask completes with the handler's reply, or with default when no handler is registered
/// for the message, the reply is not a TResult, or the handler throws. Handler exceptions go to the
/// error handler.
/// </summary>
public abstract class BaseAgent : IReplyAgent
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly List<(Type MessageType, Func<object, Task<object?>> Handle)> _handlers = [];
    private readonly Lock _gate = new();
    private Task _tail = Task.CompletedTask;

    protected BaseAgent(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
    {
        _errorHandler = errorHandler;
        _logAgent = logAgent;
    }

    public Task Send(object message) => Post(() => Dispatch(message));

    public Task<TResult?> Ask<TResult>(object message)
    {
        var reply = new TaskCompletionSource<TResult?>(TaskCreationOptions.RunContinuationsAsynchronously);
        _ = Post(async () =>
        {
            try
            {
                reply.SetResult(await Dispatch(message) is TResult result ? result : default);
            }
            catch
            {
                reply.SetResult(default);
                throw;
            }
        });
        return reply.Task;
    }

    /// <summary>Registers the handler for messages of type TMessage (replaces an earlier one).</summary>
    protected void RegisterHandler<TMessage>(Func<TMessage, Task> handler) =>
        Register(typeof(TMessage), async message =>
        {
            await handler((TMessage)message);
            return null;
        });

    /// <summary>Registers a handler whose result is the reply to an Ask.</summary>
    protected void RegisterHandler<TMessage, TReply>(Func<TMessage, Task<TReply>> handler) =>
        Register(typeof(TMessage), async message => await handler((TMessage)message));

    /// <summary>Queues work behind every message already in the mailbox.</summary>
    private protected Task Post(Func<Task> work)
    {
        lock (_gate)
        {
            _tail = _tail.ContinueWith(_ => Run(work), CancellationToken.None,
                TaskContinuationOptions.DenyChildAttach, TaskScheduler.Default).Unwrap();
        }
        return Task.CompletedTask;
    }

    private protected Task ReportError(Exception exception) => _errorHandler.Send(exception);

    private protected Task Log(string text) => _logAgent.Send(new LogMessage(text));

    private async Task Run(Func<Task> work)
    {
        try
        {
            await work();
        }
        catch (Exception ex)
        {
            await ReportError(ex);
        }
    }

    private void Register(Type messageType, Func<object, Task<object?>> handle)
    {
        _handlers.RemoveAll(h => h.MessageType == messageType);
        _handlers.Add((messageType, handle));
    }

    private async Task<object?> Dispatch(object message)
    {
        var type = message.GetType();
        var handle = _handlers.FirstOrDefault(h => h.MessageType == type).Handle
            ?? _handlers.FirstOrDefault(h => h.MessageType.IsAssignableFrom(type)).Handle;
        if (handle is null)
        {
            await Log($"{GetType().Name}: no handler for {type.Name}");
            return null;
        }
        return await handle(message);
    }
}

/// <summary>A mailbox that is also typed: Send(T) and Ask(T) are the untyped ones.</summary>
public abstract class BaseAgent<TMessage> : BaseAgent, IReplyAgent<TMessage> where TMessage : notnull
{
    protected BaseAgent(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
    }

    public Task Send(TMessage message) => base.Send(message);

    public Task<TResult?> Ask<TResult>(TMessage message) => base.Ask<TResult>(message);
}
