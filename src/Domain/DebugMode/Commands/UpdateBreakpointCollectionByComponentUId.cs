/*
 * A command that pairs a component identifier with a list of breakpoints; both values are stored
 * as given, with no null or empty check.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using System;

namespace StEditor.Application.Domain.DebugMode.Commands
{
    internal sealed class UpdateBreakpointCollectionByComponentUId : AggregateCommand
    {
        public Guid ComponentUId { get; }
        public FList<Breakpoint> CurrentBreakpoints { get; }

        public UpdateBreakpointCollectionByComponentUId(Guid componentUId, FList<Breakpoint> currentBreakpoints)
        {
            ComponentUId = componentUId;
            CurrentBreakpoints = currentBreakpoints;
        }
    }
}
