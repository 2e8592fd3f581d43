/*
 * Changes the file name of a program, function or function block, given only its component id. The
 * ChangeFileNameByComponentResult goes out on the supplied channel, not through the returned task.
 */
using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.ApplicationLayer;

public interface IChangeFileNameService
{
    Task ChangeProgramFileNameByName(Guid componentUId, IMessageChannel<ChangeFileNameByComponentResult> returnChannel);
    Task ChangeFunctionFileNameByName(Guid componentUId, IMessageChannel<ChangeFileNameByComponentResult> returnChannel);
    Task ChangeFunctionBlockFileNameByName(Guid componentUId, IMessageChannel<ChangeFileNameByComponentResult> returnChannel);
}
