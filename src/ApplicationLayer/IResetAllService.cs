/*
 * Resets everything, or only the function repository or the function block repository, and
 * acknowledges on the given channel.
 */
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

public interface IResetAllService
{
    Task ResetAll(IMessageChannel<SuccessfulResult> returnChannel);
    Task ResetFunctionRepository(IMessageChannel<SuccessfulResult> returnChannel);
    Task ResetFunctionBlockRepository(IMessageChannel<SuccessfulResult> returnChannel);
}
