// Stand-in for the diagnostic service over the language server (the agent keyed UpdateDiagnosticService).
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Messages;

namespace StEditor.Hosts;

/// <summary>
/// Checks the .st file a RequestDiagnostics names and calls exactly one of its callbacks: a missing
/// file, or one with no END_ line, gives one Error diagnostic; otherwise there are none.
/// </summary>
public sealed class DiagnosticService : BaseAgent
{
    private readonly List<RequestDiagnostics> _requests = [];

    public DiagnosticService(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        RegisterHandler<RequestDiagnostics>(Diagnose);
    }

    public IReadOnlyList<RequestDiagnostics> Requests
    {
        get
        {
            lock (_requests)
            {
                return [.. _requests];
            }
        }
    }

    private async Task Diagnose(RequestDiagnostics message)
    {
        lock (_requests)
        {
            _requests.Add(message);
        }

        if (!File.Exists(message.FileName))
        {
            await message.OnSuccess(FList.CreateRange(
                new DiagnosticData(0, 0, 0, 0, Severity.Error, $"The file {message.FileName} does not exist.")));
            return;
        }

        var lines = await File.ReadAllLinesAsync(message.FileName);
        if (!lines.Any(line => line.TrimStart().StartsWith("END_", StringComparison.OrdinalIgnoreCase)))
        {
            var last = (uint)Math.Max(lines.Length - 1, 0);
            await message.OnSuccess(FList.CreateRange(
                new DiagnosticData(last, 0, last, 0, Severity.Error, "The text has no END_ line.")));
            return;
        }

        await message.OnNoDiagnostics();
    }
}
