using EditorModule.MessageSystem;
using EditorModule.Messages;

namespace StEditor.Application.ApplicationLayer
{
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
}
