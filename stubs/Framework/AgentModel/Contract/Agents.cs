// Stand-in for the outside library AgentModel.Contract: the agent interfaces and LogMessage.
namespace AgentModel.Contract;

/// <summary>An untyped mailbox; the Task completes when the message is queued.</summary>
public interface IAgent
{
    Task Send(object message);
}

/// <summary>A typed mailbox; the Task completes when the message is queued.</summary>
public interface IAgent<in T>
{
    Task Send(T message);
}

/// <summary>An untyped mailbox that also answers; the answer is default when there is none.</summary>
public interface IReplyAgent : IAgent
{
    Task<TResult?> Ask<TResult>(object message);
}

/// <summary>A typed mailbox that also answers; the answer is default when there is none.</summary>
public interface IReplyAgent<T> : IAgent<T>
{
    Task<TResult?> Ask<TResult>(T message);
}

/// <summary>A line for the log agent.</summary>
public sealed record LogMessage(string Text);
