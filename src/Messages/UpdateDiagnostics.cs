/*
 * A notice that carries a whole list of diagnostics, as an FList of DiagnosticData, for a view to
 * use.
 */
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Messages;

public sealed class UpdateDiagnostics
{
    public FList<DiagnosticData> Diagnostics { get; }

    public UpdateDiagnostics(FList<DiagnosticData> diagnostics)
    {
        Diagnostics = diagnostics;
    }
}
