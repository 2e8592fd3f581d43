// Stand-in for the outside library AgentModel: the domain-model base types (entities, aggregates, value objects, events, commands, specifications).
namespace AgentModel;

public abstract class DomainEvent
{
}

public abstract class AggregateCommand
{
}

public interface ISpecification<in T>
{
    bool IsSatisfied(T candidate);
}

public abstract class Entity<TKey>
{
    public abstract TKey UniqueId { get; }
}

/// <summary>
/// An aggregate runs commands through the handlers it registers and records domain events; the
/// events stay recorded until a DomainEventHandler (or a repository) takes them.
/// </summary>
public abstract class AggregateRoot<TKey> : Entity<TKey>
{
    private readonly Dictionary<Type, Action<AggregateCommand>> _commandHandlers = [];
    private readonly List<DomainEvent> _recordedEvents = [];

    public IReadOnlyList<DomainEvent> RecordedEvents => _recordedEvents;

    public void ClearRecordedEvents() => _recordedEvents.Clear();

    /// <summary>Runs the handler registered for the command's runtime type; ignored when there is none.</summary>
    public void Execute(AggregateCommand command)
    {
        if (_commandHandlers.TryGetValue(command.GetType(), out var handle))
        {
            handle(command);
        }
    }

    protected void RegisterHandler<TCommand>(Action<TCommand> handler) where TCommand : AggregateCommand =>
        _commandHandlers[typeof(TCommand)] = command => handler((TCommand)command);

    protected void RecordEvent(DomainEvent domainEvent) => _recordedEvents.Add(domainEvent);
}

/// <summary>Equal when of the same type and the equality attributes are pairwise equal, in order.</summary>
public abstract class ValueObject<T> : IEquatable<T> where T : ValueObject<T>
{
    protected abstract IEnumerable<object?> GetEqualityAttributes();

    public bool Equals(T? other) =>
        other is not null
        && GetType() == other.GetType()
        && GetEqualityAttributes().SequenceEqual(other.GetEqualityAttributes());

    public override bool Equals(object? obj) => obj is T other && Equals(other);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var attribute in GetEqualityAttributes())
        {
            hash.Add(attribute);
        }
        return hash.ToHashCode();
    }

    public static bool operator ==(ValueObject<T>? left, ValueObject<T>? right) =>
        left is null ? right is null : left.Equals(right);

    public static bool operator !=(ValueObject<T>? left, ValueObject<T>? right) => !(left == right);
}
