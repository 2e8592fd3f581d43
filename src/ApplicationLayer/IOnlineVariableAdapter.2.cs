using System.Threading.Channels;
using EditorModule.Messages.OnlineMode;

namespace StEditor.Application.ApplicationLayer;

public interface IOnlineVariableAdapter
{
    /// <summary>
    /// Writes variables that are read on a loop into the channel, pausing for delayMs between reads
    /// (100 ms unless stated).
    /// </summary>
    Task StartReadVariables(Channel<OnlineVariable> channelVariables, int delayMs = 100);
}
