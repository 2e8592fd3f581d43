/*
 * Declares how a breakpoint is carried over after the program code changes. ActualizeLocation
 * returns an Option, so it can yield no breakpoint for the new source. ActualizeBy always returns
 * a Breakpoint, given a list of candidate locations.
 */
using FunctionalProgramming;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.Domain;

/// <summary>
/// Сервис обновления точек останова, после изменения кода программы
/// </summary>
internal interface IActualizeBreakpointService
{
    Option<Breakpoint> ActualizeLocation(Breakpoint breakpoint, string sourceCode);

    Breakpoint ActualizeBy(Breakpoint breakpoint, FList<BreakpointLocation> possibleLocations);
}
