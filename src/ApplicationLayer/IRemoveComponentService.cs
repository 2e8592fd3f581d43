/*
 * Removes a program, function or function block by component id and signals success on the given
 * channel.
 */
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

public interface IRemoveComponentService
{
    Task RemoveProgramBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel);
    Task RemoveFunctionBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel);
    Task RemoveFunctionBlockBy(Guid componentUId, IMessageChannel<SuccessfulResult> resultChannel);
}
