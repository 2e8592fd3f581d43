// Stand-in for the outside library AgentModel: Trigger, a thread-safe count-down that fires once.
namespace AgentModel;

public sealed class Trigger
{
    private readonly Func<Task> _onTriggered;
    private int _remaining;

    private Trigger(int count, Func<Task> onTriggered)
    {
        _remaining = count;
        _onTriggered = onTriggered;
    }

    public static Trigger CreateByCount(int count, Func<Task> onTriggered) => new(count, onTriggered);

    /// <summary>The count-th signal runs the callback; every other signal does nothing.</summary>
    public Task Signal() =>
        Interlocked.Decrement(ref _remaining) == 0 ? _onTriggered() : Task.CompletedTask;
}
