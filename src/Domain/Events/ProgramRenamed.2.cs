/*
 * A domain event for a program rename, carrying the old and new names, the component id and the
 * new file name.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events
{
    internal class ProgramRenamed : DomainEvent
    {
        public string OldName { get; }

        public string NewName { get; }

        public string NewFileName { get; }

        public Guid ComponentUId { get; }

        /// <summary>
        /// Note the argument order: componentUId comes before newFileName, unlike the order of the
        /// properties.
        /// </summary>
        public ProgramRenamed(string oldName, string newName, Guid componentUId, string newFileName)
        {
            this.OldName = oldName;
            this.NewName = newName;
            this.ComponentUId = componentUId;
            this.NewFileName = newFileName;
        }
    }
}
