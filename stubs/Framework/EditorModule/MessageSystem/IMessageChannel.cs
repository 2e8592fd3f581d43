// Stand-in for the outside library EditorModule.MessageSystem: IMessageChannel<T>, IErrorMessageChannel.
namespace EditorModule.MessageSystem;

/// <summary>
/// The error half of a reply channel. Every reply channel is one, so a caller may cast any
/// IMessageChannel&lt;T&gt; to it.
/// </summary>
public interface IErrorMessageChannel
{
    ValueTask Send(SystemErrorResult error);

    ValueTask Send(UserProjectErrorResult error);
}

/// <summary>
/// Reply channel of one request: carries the result, or an error instead of it.
/// </summary>
public interface IMessageChannel<T> : IErrorMessageChannel
{
    ValueTask Send(T result);

    /// <summary>Replies with the exception wrapped in a SystemErrorResult.</summary>
    ValueTask SendError(Exception error);
}
