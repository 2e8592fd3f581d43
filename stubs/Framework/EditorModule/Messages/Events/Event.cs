// Stand-in for the outside library EditorModule.Messages.Events: Event, the base of integration events.
using UniformResourceName;

namespace EditorModule.Messages.Events;

public abstract class Event
{
    /// <summary>The plug-in that sends the event; left null when the sender does not say.</summary>
    public Urn? SenderPluginUrn { get; set; }

    /// <summary>Names the plug-in as sender and returns the same event.</summary>
    public Event From(string pluginName)
    {
        SenderPluginUrn = Urn.FromNss(pluginName);
        return this;
    }
}
