/*
 * A command asking an aggregate to take a new name and file name. Function and FunctionBlock both
 * register handlers for it.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands
{
    internal sealed class Rename : AggregateCommand
    {
        internal string NewFileName { get; }
        internal string NewName { get; }

        internal Rename(string newName, string newFileName)
        {
            this.NewName = newName;
            this.NewFileName = newFileName;

        }
    }
}
