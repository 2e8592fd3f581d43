/*
 * Resets everything, or only the function repository or the function block repository, and
 * acknowledges on the given channel.
 */
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Clears the repositories. ResetAll covers every repository, and the other two methods each
/// clear a single one.
/// </summary>
public interface IResetAllService
{
    Task ResetAll(IMessageChannel<SuccessfulResult> returnChannel);
    Task ResetFunctionRepository(IMessageChannel<SuccessfulResult> returnChannel);
    Task ResetFunctionBlockRepository(IMessageChannel<SuccessfulResult> returnChannel);
}
