// Stand-in for the outside library EditorModule.MessageSystem: IEventHandler.
using EditorModule.Messages.Events;

namespace EditorModule.MessageSystem;

/// <summary>
/// Publishes integration events to the other plug-ins; the task completes once the event is
/// dispatched.
/// </summary>
public interface IEventHandler
{
    Task Send(Event @event);
}
