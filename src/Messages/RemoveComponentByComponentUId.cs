/*
 * Asks for a component to be removed by UId, and passes along a domain event handler that travels
 * with the request.
 */
using AgentModel;
using StEditor.Application.ApplicationLayer;
using System;

namespace StEditor.Application.Messages
{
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
}
