// Stand-in for the outside library EditorModule.Messages.CommandResults.OnlineMode: online-mode results.
using System.Collections.Immutable;
using System.Threading.Channels;
using EditorModule.Messages.OnlineMode;

namespace EditorModule.Messages.CommandResults.OnlineMode;

public sealed class RequestBreakpointsResult
{
    public ImmutableArray<Breakpoint> Breakpoints { get; init; } = [];
}

public sealed class RemoveAllBreakpointsResult;

public sealed class RemoveDebuggerMarkerResult;

public sealed class UpdateDebuggerLocationResult;

public sealed class DisableOnlineModeResult;

public sealed class EnableOnlineModeResult
{
    public ImmutableArray<Guid> ComponentUIds { get; init; } = [];

    public Channel<global::EditorModule.Messages.OnlineMode.OnlineVariable>? VariableChannel { get; init; }

    public ImmutableArray<Breakpoint> Breakpoints { get; init; } = [];
}
