// Stand-in for the outside library EditorModule.Messages.Events.OnlineMode: online-mode events.
using System.Collections.Immutable;
using EditorModule.Messages.OnlineMode;

namespace EditorModule.Messages.Events.OnlineMode;

public sealed class VariableValueWasResetEvent : Event
{
    public Guid VariableUId { get; init; }
}

public sealed class BreakpointsStateChangedEvent : Event;

public sealed class EnabledBreakpointsAddedEvent : Event
{
    public ImmutableArray<Breakpoint> Breakpoints { get; init; } = [];
}

public sealed class EnabledBreakpointsRemovedEvent : Event
{
    public ImmutableArray<Breakpoint> Breakpoints { get; init; } = [];
}

public sealed class ProgramMonitoringStartedEvent : Event
{
    public string FileName { get; init; } = string.Empty;

    public Guid ProgramComponentUId { get; init; }
}
