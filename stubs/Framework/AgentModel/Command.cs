// Stand-in for the outside library AgentModel: Command<TResult>, a message carrying its success callback.
namespace AgentModel;

public abstract class Command<TResult>
{
    protected Command(Func<TResult, Task> onSuccess) => OnSuccess = onSuccess;

    /// <summary>The receiver calls this with the result.</summary>
    public Func<TResult, Task> OnSuccess { get; }
}
