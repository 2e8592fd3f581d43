/*
 * Starts the language server on the project's POU folder and, in parallel, stores a new debug-mode
 * record. The language server's answer is forwarded to the presenter manager through a callback
 * instead of being returned, so the task completes once both sends complete, not when the name
 * lists arrive.
 */
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Messages;
using LanguageServerProxy.Messages;
using PresenterManager = StEditor.Application.Messages.PresenterManager;
using DebugModeRepository = StEditor.Application.Messages.DebugModeRepository;

namespace StEditor.Application.ApplicationLayer;

internal sealed class InitializeStEditorService : IInitializeStEditorService
{
    private readonly IAgent<ILanguageServerMessage> _lspDispatcher;
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
    private readonly IAgent _presenterManager;

    public InitializeStEditorService(
        IAgent<ILanguageServerMessage> lspDispatcher,
        IRepositoryAgent<DebugMode> debugModeRepository,
        [InjectAgent(InjectingAgentType.PresenterManager)] IAgent presenterManager)
    {
        _lspDispatcher = lspDispatcher;
        _debugModeRepository = debugModeRepository;
        _presenterManager = presenterManager;
    }

    /// <summary>
    /// The POU folder is a sibling of the project file: for example, "C:\work\plant.proj" gives
    /// "C:\work\POU".
    /// </summary>
    public Task Initialize(string projectFileName, ImmutableArray<string> tokenTypes)
    {
        // If either send faults, WhenAll faults, but the other send still runs. Each call stores a
        // DebugMode with a new Guid and an empty collection, so calling this twice leaves two
        // debug modes.
        return Task.WhenAll(
            _lspDispatcher.Send(new Initialize(
                Path.Combine(Path.GetDirectoryName(projectFileName), Constants.PouCatalogName),
                tokenTypes, 
                tuple => _presenterManager.Send(new PresenterManager.LanguageServerInitialized(
                    FList.CreateRange(tuple.PouNames.AsSpan().ToArray()),
                    FList.CreateRange(tuple.GvlNames.AsSpan().ToArray()))))),
            _debugModeRepository.Send(
                new DebugModeRepository.CreateDebugMode(new DebugMode(Guid.NewGuid(), []))));
    }

}
