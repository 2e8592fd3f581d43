// Stand-in for the IDE's event bus (IEventHandler): keeps and prints every integration event.
using EditorModule.MessageSystem;
using EditorModule.Messages.Events;

namespace StEditor.Hosts;

/// <summary>Keeps every event it is sent, in arrival order, and prints its type name.</summary>
public sealed class EventHandler : IEventHandler
{
    private readonly List<Event> _events = [];

    public IReadOnlyList<Event> Events
    {
        get
        {
            lock (_events)
            {
                return [.. _events];
            }
        }
    }

    public Task Send(Event @event)
    {
        lock (_events)
        {
            _events.Add(@event);
        }
        Console.WriteLine($"event: {@event.GetType().Name}");
        return Task.CompletedTask;
    }
}
