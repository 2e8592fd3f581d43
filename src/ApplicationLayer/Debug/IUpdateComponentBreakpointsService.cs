/*
 * Updates a component's breakpoints from the given list. A flag tells whether online mode is
 * enabled.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.ApplicationLayer.Debug;

public interface IUpdateComponentBreakpointsService
{
    Task UpdateBy(Guid componentUId, FList<BreakpointData> breakpoints, bool isOnlineModeEnabled);
}
