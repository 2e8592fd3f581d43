/*
 * Starts reading online variables into the supplied channel. delayMs defaults to 100, and a
 * cancellation token is optional.
 */
using EditorModule.Messages.OnlineMode;
using System.Threading.Channels;

namespace StEditor.Application.ApplicationLayer;
public interface IOnlineVariableAdapter
{
    /// <summary>
    /// Writes variables that are read on a loop into the channel, pausing for delayMs between reads
    /// (100 ms unless stated).
    /// </summary>
    Task StartReadVariables(Channel<OnlineVariable> channelVariables, int delayMs = 100, CancellationToken cancellationToken = default);
}
