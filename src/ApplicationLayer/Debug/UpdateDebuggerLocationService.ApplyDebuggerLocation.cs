/*
 * The second half of UpdateDebuggerLocationService: the change that the repository applies to the
 * loaded DebugMode. The debugger location keeps only the first line of the range.
 */
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed partial class UpdateDebuggerLocationService
{
  private void ApplyDebuggerLocation(DebugMode debugMode) =>
    debugMode.Execute(new UpdateDebuggerLocation(_componentUId, (int)_range.Start.Line));
}
