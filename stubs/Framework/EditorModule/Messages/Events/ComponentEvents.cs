// Stand-in for the outside library EditorModule.Messages.Events: program and component events.
using System.Collections.Immutable;
using System.Threading.Channels;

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

public sealed class ProgramNameChangedEvent : Event
{
    public string OldName { get; init; } = string.Empty;

    public string NewName { get; init; } = string.Empty;

    public Guid ComponentUId { get; init; }

    public ImmutableArray<string> NewFileNames { get; init; } = [];
}

public sealed class FunctionNameChangedEvent : Event
{
    public string NewName { get; init; } = string.Empty;

    public ImmutableArray<string> NewFileNames { get; init; } = [];

    public Guid ComponentUId { get; init; }
}

public sealed class FunctionBlockNameChangedEvent : Event
{
    public string NewName { get; init; } = string.Empty;

    public ImmutableArray<string> NewFileNames { get; init; } = [];

    public Guid ComponentUId { get; init; }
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

/// <summary>Hands the online-variable channels (old and new message type) to the subscribers.</summary>
public sealed class ProgramsOnlineModeEnabledEvent : Event
{
    public Channel<global::EditorModule.Messages.OnlineVariable>? VariableChannel { get; init; }

    public Channel<global::EditorModule.Messages.OnlineMode.OnlineVariable>? VariableChannelNew { get; init; }

    public ImmutableArray<string> ProgramNames { get; init; } = [];

    public ImmutableArray<Guid> ProgramComponentUIds { get; init; } = [];
}
