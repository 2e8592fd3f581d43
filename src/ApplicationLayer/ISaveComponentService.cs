/*
 * Saves a program, function or function block by component id. Success is reported as a
 * SuccessfulResult through the return-address header.
 */
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.MessageSystem;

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
