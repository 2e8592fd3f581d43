// Stand-in for the outside library AgentModel: IDomainHandlers, DomainHandlers and DomainEventHandler.
namespace AgentModel;

/// <summary>Builds DomainEventHandlers; each call returns a new handler holding one typed handler.</summary>
public interface IDomainHandlers
{
    DomainEventHandler RegisterHandler<TEvent>(Action<TEvent> handler) where TEvent : DomainEvent;
    DomainEventHandler RegisterHandler<TEvent>(Func<TEvent, Task> handler) where TEvent : DomainEvent;
    DomainEventHandler RegisterTransactionalHandler<TEvent>(Action<TEvent> handler) where TEvent : DomainEvent;
    DomainEventHandler RegisterTransactionalHandler<TEvent>(Func<TEvent, Task> handler) where TEvent : DomainEvent;
}

/// <summary>Transactional and plain handlers behave the same here: both run when the events are sent.</summary>
public sealed class DomainHandlers : IDomainHandlers
{
    public DomainEventHandler RegisterHandler<TEvent>(Action<TEvent> handler) where TEvent : DomainEvent =>
        DomainEventHandler.For<TEvent>(ev =>
        {
            handler(ev);
            return Task.CompletedTask;
        });

    public DomainEventHandler RegisterHandler<TEvent>(Func<TEvent, Task> handler) where TEvent : DomainEvent =>
        DomainEventHandler.For(handler);

    public DomainEventHandler RegisterTransactionalHandler<TEvent>(Action<TEvent> handler) where TEvent : DomainEvent =>
        RegisterHandler(handler);

    public DomainEventHandler RegisterTransactionalHandler<TEvent>(Func<TEvent, Task> handler) where TEvent : DomainEvent =>
        RegisterHandler(handler);
}

/// <summary>Delivers domain events, in order, to every held handler whose event type matches.</summary>
public sealed class DomainEventHandler
{
    private readonly IReadOnlyList<(Type EventType, Func<DomainEvent, Task> Handle)> _handlers;

    private DomainEventHandler(IReadOnlyList<(Type, Func<DomainEvent, Task>)> handlers) => _handlers = handlers;

    internal static DomainEventHandler For<TEvent>(Func<TEvent, Task> handler) where TEvent : DomainEvent =>
        new([(typeof(TEvent), ev => handler((TEvent)ev))]);

    public DomainEventHandler AddTransactionalHandler<TEvent>(Action<TEvent> handler, IDomainHandlers domainHandlers)
        where TEvent : DomainEvent => Join(domainHandlers.RegisterTransactionalHandler(handler));

    public DomainEventHandler AddTransactionalHandler<TEvent>(Func<TEvent, Task> handler, IDomainHandlers domainHandlers)
        where TEvent : DomainEvent => Join(domainHandlers.RegisterTransactionalHandler(handler));

    /// <summary>Takes the aggregate's recorded events (clearing them) and sends each one.</summary>
    public async Task SendAllRecordedEvents<TKey>(AggregateRoot<TKey> aggregate)
    {
        var events = aggregate.RecordedEvents.ToArray();
        aggregate.ClearRecordedEvents();
        foreach (var domainEvent in events)
        {
            await Send(domainEvent);
        }
    }

    /// <summary>Sends one event (e.g. one a repository raises itself) to the matching handlers.</summary>
    public async Task Send(DomainEvent domainEvent)
    {
        foreach (var (eventType, handle) in _handlers)
        {
            if (eventType.IsInstanceOfType(domainEvent))
            {
                await handle(domainEvent);
            }
        }
    }

    private DomainEventHandler Join(DomainEventHandler other) => new([.. _handlers, .. other._handlers]);
}
