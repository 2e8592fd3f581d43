using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Builds a component looked up by id and writes the build outcome to returnChannel.
/// </summary>
public interface IBuildComponentService
{
    Task BuildProgramBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel);

    Task BuildFunctionBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel);

    Task BuildFunctionBlockBy(Guid componentUId, IMessageChannel<BuildComponentResult> returnChannel);
}
