/*
 * Aggregate holding debug-session state: the breakpoint list, the locations where breakpoints may
 * be placed, and the optional current debugger location. Every change arrives as a command
 * dispatched to a registered handler. Each handler assigns a new list or option to a field rather
 * than editing an element in place. The snapshot constructor restores all three fields, while the
 * other constructor starts with no possible locations and no debugger location. CreateSnapshot
 * returns the current values for persistence.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain.DebugMode.Commands;

namespace StEditor.Application.Domain.DebugMode;

#pragma warning disable CS8618
internal sealed class DebugMode : AggregateRoot<Guid>
{
    private FList<Breakpoint> _breakpoints;
    private FList<BreakpointLocation> _possibleBreakpointLocations;
    private Option<DebuggerLocation> _currentDebuggerLocation;
    public override Guid UniqueId { get; }

    public DebugMode(Guid uniqueId, FList<Breakpoint> breakpoints)
    {
        this.UniqueId = uniqueId;
        this._breakpoints = breakpoints;
        // A fresh aggregate knows no placeable locations until an
        // UpdatePossibleBreakpointLocations command arrives.
        this._possibleBreakpointLocations = FList.CreateRange<BreakpointLocation>();
        this._currentDebuggerLocation = Prelude.None;
        this.RegisterHandlers();
    }

    public DebugMode(DebugModeSnapshot snapshot)
    {
        this.UniqueId = snapshot.UniqueId;
        this._breakpoints = snapshot.Breakpoints;
        this._possibleBreakpointLocations = snapshot.PossibleBreakpointLocations;
        this._currentDebuggerLocation = snapshot.CurrentDebuggerLocation;
        this.RegisterHandlers();
    }

    internal DebugModeSnapshot CreateSnapshot() => 
        new(this.UniqueId, this._breakpoints, this._possibleBreakpointLocations, this._currentDebuggerLocation);
    
    private void RegisterHandlers()
    {
        this.RegisterHandler<AddNewBreakpoint>(this.Handle);
        this.RegisterHandler<UpdateBreakpointCollectionByComponentUId>(this.Handle);
        this.RegisterHandler<RemoveBreakpoint>(this.Handle);
        this.RegisterHandler<UpdateBreakpoints>(this.Handle);
        this.RegisterHandler<UpdateDebuggerLocation>(this.Handle);
        this.RegisterHandler<RemoveCurrentDebuggerLocation>(this.Handle);
        this.RegisterHandler<DisableBreakpointsDebugState>(this.Handle);
        this.RegisterHandler<UpdatePossibleBreakpointLocations>(this.Handle);
    }

    #region Command Handlers

    private void Handle(AddNewBreakpoint command)
    {
        // Appends without checking for an existing breakpoint at the same location.
        this._breakpoints = this._breakpoints.AddLast(command.AddingBreakpoint);
    }
    
    private void Handle(UpdateBreakpointCollectionByComponentUId command)
    {
        // Replaces all breakpoints of one component: breakpoints of other components are kept, and
        // the command's breakpoints are placed in front of them. Example: with [A1, B1, A2],
        // updating component A with [A3] gives [A3, B1].
        this._breakpoints = this._breakpoints.Where(breakpoint =>breakpoint.Location.ComponentUId != command.ComponentUId).
            AddRangeFirst(command.CurrentBreakpoints);
    }

    private void Handle(RemoveBreakpoint command)
    {
        // Looks up the breakpoint by location. When none matches, the option is empty and the list
        // is left unchanged.
        this._breakpoints.SingleOrDefault(breakpoint => breakpoint.Location == command.Location)
                   .AsOption().Tap(breakpoint => 
                       this._breakpoints = this._breakpoints.Remove(breakpoint));
    }
    
    private void Handle(UpdateBreakpoints command)
    {
        // Replaces the whole list for every component, unlike the per-component update above.
        this._breakpoints = command.Breakpoints;
    }
    
    private void Handle(UpdateDebuggerLocation command)
    {
        // Overwrites any earlier position, since only one current debugger location is held.
        this._currentDebuggerLocation = new DebuggerLocation(command.LineNumber, command.ComponentUId);
    }
    
    private void Handle(RemoveCurrentDebuggerLocation _)
    {
        this._currentDebuggerLocation = Prelude.None;
    }
    
    private void Handle(DisableBreakpointsDebugState _)
    {
        // Moves every breakpoint out of enabled debug, unwrapping blocked states along the way.
        // Breakpoints already in disabled debug stay as they are.
        this._breakpoints = this._breakpoints.Select(c => c.DisableDebug());
    }
    
    private void Handle(UpdatePossibleBreakpointLocations command)
    {
        // Replaces the placeable locations wholesale; no merging is done.
        this._possibleBreakpointLocations = command.Locations;
    }
    
    #endregion
}
#pragma warning restore CS8618
