/*
 * A message asking for online mode for one session id. OnEnabled is the follow-up, which receives
 * an ImmutableArray of Guids and returns a Task.
 */
using System.Collections.Immutable;

namespace StEditor.Application.Messages.PresenterManager
{
    public sealed class EnableOnlineMode
    {
        public Func<ImmutableArray<Guid>, Task> OnEnabled { get; }
        public int OnlineSessionId { get; }
        public EnableOnlineMode(Func<ImmutableArray<Guid>, Task> onEnabled, int onlineSessionId)
        {
            OnEnabled = onEnabled;
            OnlineSessionId = onlineSessionId;
        }
    }
}
