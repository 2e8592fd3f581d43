// Stand-in for the outside library AgentModel.Messages: CompletionHeader and Message<THeader>.
namespace AgentModel.Messages;

/// <summary>Completed when the handling of a command has finished; the sender awaits Completion.</summary>
public class CompletionHeader
{
    private readonly TaskCompletionSource _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public Task Completion => _completion.Task;

    public void Complete() => _completion.TrySetResult();
}

/// <summary>A message that carries a header.</summary>
public abstract class Message<THeader>
{
    protected Message(THeader header) => Header = header;

    public THeader Header { get; }
}
