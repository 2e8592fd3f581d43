/*
 * Contract for renaming a program, function or function block by component UId. Each method
 * reports its outcome on the given channel rather than through its return value.
 */
using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.ApplicationLayer
{
    public interface IRenameComponentService
    {
        Task RenameProgramBy(Guid componentUId, string newName, IMessageChannel<RenameComponentResult> returnChannel);
        Task RenameFunctionBy(Guid componentUId, string newName, IMessageChannel<RenameComponentResult> returnChannel);
        Task RenameFunctionBlockBy(Guid componentUId, string newName, IMessageChannel<RenameComponentResult> returnChannel);
    }
}
