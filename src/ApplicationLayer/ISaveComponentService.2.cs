using EditorModule.MessageSystem;
using StEditor.Application.Messages;
using EditorModule.MessageSystem.CommandHeaders;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Completion is reported through the header's return channel, not through the task that is
/// returned.
/// </summary>
public interface ISaveComponentService
{
    Task SaveProgramBy(Guid componentUId, ReturnAddressHeader<SuccessfulResult> header);

    Task SaveFunctionBy(Guid componentUId, ReturnAddressHeader<SuccessfulResult> header);

    Task SaveFunctionBlockBy(Guid componentUId, ReturnAddressHeader<SuccessfulResult> header);
}
