/*
 * Immutable input for one breakpoint removal. It holds the breakpoint to remove, the URN reported
 * as sender, and whether online mode is on, which decides if an enabled-breakpoint removal event
 * goes out.
 */
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.ApplicationLayer.Debug;

public readonly struct RemoveBreakpointContext
{
    public BreakpointData Breakpoint { get; }
    public UniformResourceName.Urn PluginUrn { get; }
    public bool IsOnlineModeEnabled { get; }

    public RemoveBreakpointContext(
        BreakpointData breakpoint,
        UniformResourceName.Urn pluginUrn,
        bool isOnlineModeEnabled)
    {
        Breakpoint = breakpoint;
        PluginUrn = pluginUrn;
        IsOnlineModeEnabled = isOnlineModeEnabled;
    }
}
