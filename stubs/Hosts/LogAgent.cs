// Stand-in for the IDE's log agent (IAgent<LogMessage>): keeps and prints every log line.
using AgentModel.Contract;

namespace StEditor.Hosts;

public sealed class LogAgent : IAgent<LogMessage>
{
    private readonly List<LogMessage> _lines = [];

    public IReadOnlyList<LogMessage> Lines
    {
        get
        {
            lock (_lines)
            {
                return [.. _lines];
            }
        }
    }

    public Task Send(LogMessage message)
    {
        lock (_lines)
        {
            _lines.Add(message);
        }
        Console.WriteLine($"log: {message.Text}");
        return Task.CompletedTask;
    }
}
