/*
 * Switches online mode on for a numeric session id, or off with a message that carries no data.
 */
namespace StEditor.Application.Messages
{
    public sealed class EnableOnlineMode
    {
        public int SessionId { get; }

        public EnableOnlineMode(int sessionId)
        {
            SessionId = sessionId;
        }
    }

    public sealed class DisableOnlineMode
    {
    }
}
