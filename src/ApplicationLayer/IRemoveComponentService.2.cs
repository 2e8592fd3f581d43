using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Removes the component with the given id and reports completion on resultChannel.
/// </summary>
public interface IRemoveComponentService
{
    Task RemoveProgramBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel);

    Task RemoveFunctionBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel);

    Task RemoveFunctionBlockBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel);
}
