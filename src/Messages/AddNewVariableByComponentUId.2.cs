using System;
using AgentModel.Contract;

namespace StEditor.Application.Messages;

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
