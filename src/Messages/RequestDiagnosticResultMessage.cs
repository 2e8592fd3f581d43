/*
 * Holds a command whose result is a list of diagnostics, together with the reply that reports
 * diagnostics for one component, tagged with the URN of the plugin that sent it.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using System;
using UniformResourceName;

namespace StEditor.Application.Messages
{
    public class RequestDiagnostics : Command<FList<DiagnosticData>>
    {
        public string FileName { get; }
        public Func<Task> OnNoDiagnostics { get; }

        public RequestDiagnostics(string fileName, Func<FList<DiagnosticData>, Task> onDiagnostics, Func<Task> onNoDiagnostics)
            : base(onDiagnostics)
        {
            FileName = fileName;
            OnNoDiagnostics = onNoDiagnostics;
        }
    }

    public sealed class RequestDiagnosticResult
    {
        public Urn SenderPluginUrn { get; }
        public Guid ComponentUId { get; }
        public FList<DiagnosticData> Diagnostics { get; }

        public RequestDiagnosticResult(Urn senderPluginUrn, Guid componentUId, FList<DiagnosticData> diagnostics)
        {
            SenderPluginUrn = senderPluginUrn;
            ComponentUId = componentUId;
            Diagnostics = diagnostics;
        }
    }
}
