/*
 * Requests one component by UId. The internal constructor limits creation to this assembly.
 */
using System;

namespace StEditor.Application.Messages
{
    public sealed class LoadComponentByComponentUId
    {
        public Guid ComponentUId { get; }

        internal LoadComponentByComponentUId(Guid componentUId)
        {
            ComponentUId = componentUId;
        }
    }
}
