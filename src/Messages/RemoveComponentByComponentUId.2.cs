using System;
using AgentModel;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда на удаление компонента по идентификатору компонента
/// </summary>
internal sealed class RemoveComponentByComponentUId
{
    internal Guid ComponentUId { get; }

    public DomainEventHandler Handler { get; }

    /// <summary>
    /// The handler is required in this constructor, unlike in the create messages.
    /// </summary>
    public RemoveComponentByComponentUId(Guid componentUId, DomainEventHandler handler)
    {
        ComponentUId = componentUId;

        Handler = handler;
    }
}
