// Stand-in for the PLC (IOnlineVariableAdapter): reads the running programs' variables into a channel.
using System.Collections.Immutable;
using System.Threading.Channels;
using EditorModule.Messages.OnlineMode;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Hosts;

/// <summary>
/// StartReadVariables starts a read loop and returns at once (the caller's saga goes on). Every
/// delayMs the loop writes the current value of each variable in Variables (what the programs
/// running on the PLC hold, set by the host) until the token is cancelled; then it completes the
/// channel.
/// </summary>
public sealed class PlcAdapter : IOnlineVariableAdapter
{
    private int _stopped;

    public ImmutableArray<OnlineVariable> Variables { get; set; } = [];

    /// <summary>How many read loops have ended.</summary>
    public int Stopped => Volatile.Read(ref _stopped);

    public Task StartReadVariables(Channel<OnlineVariable> channelVariables, int delayMs = 100,
        CancellationToken cancellationToken = default)
    {
        _ = Read(channelVariables, delayMs, cancellationToken);
        return Task.CompletedTask;
    }

    private async Task Read(Channel<OnlineVariable> channel, int delayMs, CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                foreach (var variable in Variables)
                {
                    await channel.Writer.WriteAsync(variable, cancellationToken);
                }
                await Task.Delay(delayMs, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            Interlocked.Increment(ref _stopped);
            channel.Writer.TryComplete();
        }
    }
}
