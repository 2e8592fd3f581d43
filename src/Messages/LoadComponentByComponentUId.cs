/*
 * Requests one component by UId. The internal constructor limits creation to this assembly.
 */
using System;

namespace StEditor.Application.Messages
{
    /// <summary>
    /// Команда на загрузку детальной информации о программе или функции или ФБ по UId
    /// </summary>
    public sealed class LoadComponentByComponentUId
    {
        public Guid ComponentUId { get; }

        /// <summary>
        /// Only this assembly can create the message, yet it is public so handlers elsewhere can read
        /// it.
        /// </summary>
        internal LoadComponentByComponentUId(Guid componentUId)
        {
            ComponentUId = componentUId;
        }
    }
}
