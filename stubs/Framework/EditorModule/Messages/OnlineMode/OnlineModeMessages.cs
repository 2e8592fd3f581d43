// Stand-in for the outside library EditorModule.Messages.OnlineMode: OnlineVariable, Breakpoint, PossibleBreakpoint.
using System.Collections.Immutable;

namespace EditorModule.Messages.OnlineMode;

/// <summary>A value read from the running controller for a variable of a component.</summary>
public sealed class OnlineVariable
{
    public Guid ComponentUId { get; init; }

    public Guid VariableUId { get; init; }

    public string Value { get; init; } = string.Empty;
}

public sealed class Breakpoint
{
    public Guid ComponentUId { get; init; }

    public uint LineNumber { get; init; }

    public uint Offset { get; init; }

    public string FileName { get; init; } = string.Empty;

    public bool IsEnabled { get; init; }
}

/// <summary>The source ranges of one component where a breakpoint can be placed.</summary>
public sealed class PossibleBreakpoint
{
    public Guid ComponentUId { get; init; }

    public string FileName { get; init; } = string.Empty;

    public ImmutableArray<DocumentRange> Ranges { get; init; } = [];
}
