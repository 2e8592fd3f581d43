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

        public AddNewVariableByComponentUId(Guid componentUId, IAgent sender)
        {
            ComponentUId = componentUId;
            Presenter = sender;
        }
    }
}
