/*
 * Immutable capture of a DebugMode's id, breakpoints, possible breakpoint locations and current
 * debugger location. DebugMode.CreateSnapshot builds it, and the DebugMode snapshot constructor
 * reads it back field by field.
 */
using AgentModel;
using FunctionalProgramming;

namespace StEditor.Application.Domain.DebugMode;

internal sealed class DebugModeSnapshot : ValueObject<DebugModeSnapshot>
{
    public DebugModeSnapshot(Guid uniqueId, FList<Breakpoint> breakpoints, FList<BreakpointLocation> possibleBreakpointLocations, 
        Option<DebuggerLocation> currentDebuggerLocation)
    {
        this.UniqueId = uniqueId;
        this.Breakpoints = breakpoints;
        this.PossibleBreakpointLocations = possibleBreakpointLocations;
        this.CurrentDebuggerLocation = currentDebuggerLocation;
    }
    
    /// <summary>
    /// Equality takes all four members in this order, comparing the two lists and the optional
    /// debugger location each as a whole value.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return this.UniqueId;
        yield return this.Breakpoints;
        yield return this.PossibleBreakpointLocations;
        yield return this.CurrentDebuggerLocation;
    }
    
    public Guid UniqueId { get; }
    public FList<Breakpoint> Breakpoints { get; }
    public FList<BreakpointLocation> PossibleBreakpointLocations { get; }
    public Option<DebuggerLocation> CurrentDebuggerLocation { get; }
}
