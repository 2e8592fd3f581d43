/*
 * Asks for a new variable to be added to the component with the given UId, and carries the sending
 * agent as Presenter.
 */
using AgentModel.Contract;
using System;

namespace StEditor.Application.Messages
{
    public class AddNewVariableByComponentUId
    {
        internal Guid ComponentUId { get; }
        internal IAgent Presenter { get; }

        /// <summary>
        /// The sender agent is kept as Presenter, so the reply can be routed back to it.
        /// </summary>
        public AddNewVariableByComponentUId(Guid componentUId, IAgent sender)
        {
            ComponentUId = componentUId;
            Presenter = sender;
        }
    }
}
