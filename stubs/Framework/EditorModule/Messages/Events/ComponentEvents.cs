// Stand-in for the outside library EditorModule.Messages.Events: program and component events.
namespace EditorModule.Messages.Events;

public sealed class ProgramAddedEvent : Event
{
    public string ProgramName { get; init; } = string.Empty;

    public Guid ComponentUId { get; init; }
}

public sealed class ProgramRemovedEvent : Event
{
    public string ProgramName { get; init; } = string.Empty;
}

/// <summary>OldName is the name before; Component carries the new name.</summary>
public sealed class ComponentNameChangedEvent : Event
{
    public string OldName { get; init; } = string.Empty;

    public ProjectComponent? Component { get; init; }
}

public sealed class ComponentBecameUnavailableEvent : Event
{
    public Guid ComponentUId { get; init; }
}

public sealed class ComponentErrorDetectedEvent : Event
{
    public Guid ComponentUId { get; init; }
}

public sealed class ComponentErrorFixedEvent : Event
{
    public Guid ComponentUId { get; init; }
}

public abstract class NameMismatchWithFileNameDetected : Event;

public sealed class ComponentNameMismatchWithFileNameDetectedEvent : NameMismatchWithFileNameDetected
{
    public Guid ComponentUId { get; init; }

    public string ComponentName { get; init; } = string.Empty;

    public string FileName { get; init; } = string.Empty;
}

public sealed class InstanceNameMismatchWithFileNameDetectedEvent : NameMismatchWithFileNameDetected
{
    public Guid InstanceUId { get; init; }

    public string InstanceName { get; init; } = string.Empty;
}

public sealed class ComponentNameMismatchWithFileNameFixedEvent : Event
{
    public Guid ComponentUId { get; init; }
}
