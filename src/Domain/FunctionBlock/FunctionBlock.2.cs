/*
 * The aggregate for a function block holds its name and file-name template. It can be built fresh
 * or from a stored snapshot, and it can be turned back into a snapshot. Both constructors register
 * the Rename handler, so renames are handled whichever way it was built.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Domain.Events;

namespace StEditor.Application.Domain.FunctionBlock
{
    internal sealed class FunctionBlock : AggregateRoot<Guid>
    {
        public override Guid UniqueId { get; }

        public string Name { get; private set; }

        public Guid FunctionBlockComponentUId { get; }

        public string FileNameTemplate { get; private set; }

        internal FunctionBlock(Guid uniqueId, string name, Guid functionBlockComponentUId, string fileName)
        {
            this.FunctionBlockComponentUId = functionBlockComponentUId;
            this.Name = name;
            this.UniqueId = uniqueId;
            this.FileNameTemplate = fileName;

            RegisterHandlers();
        }

        internal FunctionBlock(FunctionBlockSnapshot snapshot)
        {
            this.FunctionBlockComponentUId = snapshot.FunctionBlockComponentUId;
            this.UniqueId = snapshot.UniqueId;
            this.Name = snapshot.Name;
            this.FileNameTemplate = snapshot.FileName;

            RegisterHandlers();
        }

        /// <summary>
        /// The template is stored under the snapshot's FileName field.
        /// </summary>
        internal FunctionBlockSnapshot CreateSnapshot() =>
            new FunctionBlockSnapshot(this.UniqueId, this.Name, this.FunctionBlockComponentUId, this.FileNameTemplate);

        private void RegisterHandlers()
        {
            RegisterHandler<Rename>(HandleRename);
        }

        /// <summary>
        /// A name equal to the current one, ignoring case under the current culture, is ignored,
        /// and the file name is left unchanged as well. Unlike in Function, no old name is
        /// captured, so the event carries only the new name and component id. Example: Timer to
        /// TIMER does nothing. Timer to Delay sets the name and the file name, then records
        /// FunctionBlockRenamed.
        /// </summary>
        private void HandleRename(Rename c)
        {
            Prelude
                .Some(Unit.Default)
                .Where(_ => !string.Equals(this.Name, c.NewName, StringComparison.CurrentCultureIgnoreCase))
                .Tap(_ => this.Name = c.NewName)
                .Tap(_ => this.FileNameTemplate = c.NewFileName)
                .Tap(_ => RecordEvent(new FunctionBlockRenamed(c.NewName, this.FunctionBlockComponentUId)))
                .Ignore();
        }
    }
}
