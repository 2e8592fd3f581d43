/*
 * Builds a program, function or function block by component id. Each method sends its
 * BuildComponentResult to the given return channel instead of returning it.
 */
using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.ApplicationLayer;
public interface IBuildComponentService
{
    Task BuildProgramBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel);
    Task BuildFunctionBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel);
    Task BuildFunctionBlockBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel);
}
