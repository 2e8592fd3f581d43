// Stand-in for the component validation throttle (the agent keyed ComponentValidationThrottle).
using System.Collections.Concurrent;
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.Events;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Messages;

namespace StEditor.Hosts;

/// <summary>
/// Keeps per component whether it has a name error and its last diagnostics; a reset forgets both
/// and then calls the reset's callback.
/// </summary>
public sealed class ValidationThrottle : BaseAgent
{
    private readonly ConcurrentDictionary<Guid, bool> _nameErrors = new();
    private readonly ConcurrentDictionary<Guid, FList<DiagnosticData>> _diagnostics = new();

    public ValidationThrottle(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        RegisterHandler<ComponentErrorDetectedEvent>(m =>
        {
            _nameErrors[m.ComponentUId] = true;
            return Task.CompletedTask;
        });
        RegisterHandler<ComponentErrorFixedEvent>(m =>
        {
            _nameErrors[m.ComponentUId] = false;
            return Task.CompletedTask;
        });
        RegisterHandler<RequestDiagnosticResult>(m =>
        {
            _diagnostics[m.ComponentUId] = m.Diagnostics;
            return Task.CompletedTask;
        });
        RegisterHandler<ResetComponentValidationThrottle>(m =>
        {
            _nameErrors.Clear();
            _diagnostics.Clear();
            return m.OnReset.Match(onReset => onReset(), () => Task.CompletedTask);
        });
    }

    /// <summary>Component UId → whether its name clashes (true after Detected, false after Fixed).</summary>
    public IReadOnlyDictionary<Guid, bool> NameErrors => _nameErrors;

    /// <summary>Component UId → the diagnostics last reported for it.</summary>
    public IReadOnlyDictionary<Guid, FList<DiagnosticData>> Diagnostics => _diagnostics;
}
