// Stand-in for the IDE's log agent (IAgent<LogMessage>): prints every log line.
using AgentModel.Contract;

namespace StEditor.Hosts;

public sealed class LogAgent : IAgent<LogMessage>
{
    public Task Send(LogMessage message)
    {
        Console.WriteLine($"log: {message.Text}");
        return Task.CompletedTask;
    }
}
