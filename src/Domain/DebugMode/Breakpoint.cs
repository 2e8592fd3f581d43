/*
 * Immutable breakpoint made of a location, a debug state and a file name. Every change returns a
 * new instance, and equality covers all three parts. The debug state is a wrapper, EnabledDebug or
 * DisabledDebug, around an inner BreakpointState. EnableDebug and DisableDebug swap that wrapper
 * while carrying the inner state across, so a breakpoint's enabled or disabled setting survives
 * leaving and re-entering debugging.
 */
using AgentModel;

namespace StEditor.Application.Domain.DebugMode;

internal sealed class Breakpoint : ValueObject<Breakpoint>
{
    public BreakpointLocation Location { get; }
    public BreakpointDebugState State { get; }
    public string FileName { get; }

    public Breakpoint(BreakpointLocation location, BreakpointDebugState state, string fileName)
    {
        this.Location = location;
        this.State = state;
        this.FileName = fileName;
    }

    public Breakpoint EnableDebug()
    {
        // Only a DisabledDebug is rewrapped. Any other state is passed through unchanged.
        return new Breakpoint(this.Location, this.State is DisabledDebug disabledDebug ? new EnabledDebug(disabledDebug.CurrentState) : this.State, this.FileName);
    }

    public Breakpoint DisableDebug()
    {
        // Leaving enabled debug unwraps a blocked inner state back to what it was before blocking,
        // so blocks do not survive into the disabled wrapper. States that are not EnabledDebug are
        // kept as they are.
        return new Breakpoint(this.Location, this.State is EnabledDebug enabledDebug ? new DisabledDebug(enabledDebug.CurrentState is BlockedBreakpoint blockedBreakpoint ? blockedBreakpoint.ToPrevious() : enabledDebug.CurrentState) : this.State, this.FileName);
    }

    /// <summary>
    /// Keeps the component UId, state and file name; only the line and offset change.
    /// </summary>
    public Breakpoint WithNewLocation(int lineNumber, int offset) => 
        new(new BreakpointLocation(this.Location.ComponentUId, lineNumber, offset), this.State, this.FileName);

    public Breakpoint WithNewFileName(string fileName) => new(this.Location, this.State, fileName);

    /// <inheritdoc />
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return this.Location;
        yield return this.State;
        yield return this.FileName;
    }

    public Breakpoint Enable()
    {
        return this.ChangeState(currentState => (currentState is EnabledDebug enabledDebug && enabledDebug.ToEnabled()) || (currentState is DisabledDebug disabledDebug && disabledDebug.ToEnabled()));
    }

    public Breakpoint Disable()
    {
        return this.ChangeState(currentState => (currentState is EnabledDebug enabledDebug && enabledDebug.ToDisabled()) || (currentState is DisabledDebug disabledDebug && disabledDebug.ToDisabled()));
    }

    public Breakpoint Block()
    {
        return this.ChangeState(s => s is EnabledDebug enabledDebug && enabledDebug.ToBlocked());
    }

    private Breakpoint ChangeState(Func<BreakpointDebugState, bool> tryChange)
    {
        return !tryChange(this.State) ? this : new Breakpoint(this.Location, this.State, this.FileName);
    }
}
