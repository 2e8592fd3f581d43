// Stand-in for the IDE's error handler (IAgent<Exception>): keeps and prints every exception.
using AgentModel.Contract;

namespace StEditor.Hosts;

public sealed class ErrorHandler : IAgent<Exception>
{
    private readonly List<Exception> _errors = [];

    public IReadOnlyList<Exception> Errors
    {
        get
        {
            lock (_errors)
            {
                return [.. _errors];
            }
        }
    }

    public Task Send(Exception message)
    {
        lock (_errors)
        {
            _errors.Add(message);
        }
        Console.WriteLine($"error: {message.GetType().Name}: {message.Message}");
        return Task.CompletedTask;
    }
}
