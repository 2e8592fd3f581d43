/*
 * The aggregate for a function holds its name and file-name template. It can be built fresh or
 * from a stored snapshot, and it can be turned back into a snapshot. Both constructors register
 * the Rename handler, so renames are handled whichever way it was built.
 */
using System;
using System.Linq;
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Domain.Events;

namespace StEditor.Application.Domain.Function
{
    internal sealed class Function : AggregateRoot<Guid>
    {
        public override Guid UniqueId { get; }

        public string Name { get; private set; }

        public Guid FunctionComponentUId { get; }

        public string FileNameTemplate { get; private set; }

        internal Function(Guid uniqueId, string name, Guid functionComponentUId, string fileName)
        {
            this.FunctionComponentUId = functionComponentUId;
            this.Name = name;
            this.UniqueId = uniqueId;
            this.FileNameTemplate = fileName;

            RegisterHandlers();
        }

        internal Function(FunctionSnapshot snapshot)
        {
            this.FunctionComponentUId = snapshot.FunctionComponentUId;
            this.UniqueId = snapshot.UniqueId;
            this.Name = snapshot.Name;
            this.FileNameTemplate = snapshot.FileName;

            RegisterHandlers();
        }

        /// <summary>
        /// The template is stored under the snapshot's FileName field.
        /// </summary>
        internal FunctionSnapshot CreateSnapshot() =>
            new FunctionSnapshot(this.UniqueId, this.Name, this.FunctionComponentUId, this.FileNameTemplate);

        private void RegisterHandlers()
        {
            RegisterHandler<Rename>(HandleRename);
        }

        /// <summary>
        /// Only a name that differs from the current one, ignoring case under the current culture,
        /// goes further. Map captures the old name before the first Tap overwrites it, which is how
        /// the event can carry it. Example: Calc to calc changes nothing, not even the file name.
        /// Calc to Compute sets both fields and records FunctionRenamed with Calc, Compute and the
        /// component id.
        /// </summary>
        private void HandleRename(Rename c)
        {
            Prelude
                .Some(Unit.Default)
                .Where(_ => !string.Equals(this.Name, c.NewName, StringComparison.CurrentCultureIgnoreCase))
                .Map(_ => this.Name)
                .Tap(_ => this.Name = c.NewName)
                .Tap(_ => this.FileNameTemplate = c.NewFileName)
                .Tap(oldName => RecordEvent(new FunctionRenamed(oldName, c.NewName, this.FunctionComponentUId)))
                .Ignore();
        }
    }
}
