/*
 * Announces that a presenter agent was attached to a component, and records whether online mode
 * was enabled at that moment.
 */
using AgentModel.Contract;
using System;

namespace StEditor.Application.Messages
{
    public sealed class PresenterAdded
    {
        public bool IsOnlineModeEnabled { get; }
        public Guid ComponentUId { get; }
        public IAgent Presenter { get; }

        public PresenterAdded(Guid componentUId, bool isOnlineModeEnabled, IAgent presenter)
        {
            ComponentUId = componentUId;
            IsOnlineModeEnabled = isOnlineModeEnabled;
            Presenter = presenter;
        }
    }
}
