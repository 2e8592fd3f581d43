/*
 * Resets editor state on request and reports completion on the caller's channel. Each method
 * creates a counting trigger whose count equals the number of reset messages it sends, and each
 * receiving agent gets the trigger's Signal callback. Once every agent has signalled, the trigger
 * sends SuccessfulResult.Instance to the return channel. ResetAll clears the four repositories,
 * stops the language server and resets the validation throttle, while the other two methods reset
 * a single repository.
 */
using AgentModel.Contract;
using LanguageServerProxy.Messages;
using System;
using System.Threading.Tasks;
using FunctionalProgramming;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using AgentModel;
using AgentModel.Messages;
using EditorModule.MessageSystem;
using StEditor.Application.Messages;
using EditorModule.Messages.CommandResults;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.ApplicationLayer;

/// Implementation of the outbound services of the Domain layer
/// This service is responsible for sending messages to the adapter layer.
internal class ResetAllService(
    IRepositoryAgent<Program> programCodeRepo,
    IAgent<ILanguageServerMessage> lspDispatcher,
    IRepositoryAgent<Function> functionRepository,
    IRepositoryAgent<FunctionBlock> functionBlockRepository,
    IRepositoryAgent<DebugMode> debugModeRepository,
    [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle) : IResetAllService
{
    /// <summary>
    /// The repositories are kept as untyped IAgent, since the only message sent to them is
    /// ResetRepository.
    /// </summary>
    private readonly IAgent _programCodeRepo = programCodeRepo; 
    private readonly IAgent _functionRepository = functionRepository;
    private readonly IAgent _functionBlockRepository = functionBlockRepository;
    private readonly IAgent _debugModeRepository = debugModeRepository;
    private readonly IAgent<ILanguageServerMessage> _lspDispatcher = lspDispatcher;
    private readonly IAgent _componentValidationThrottle = componentValidationThrottle;

    /// <summary>
    /// The count of 6 matches the six messages sent below. If only five parts signal, no result is
    /// ever sent. Adding a seventh message without raising the count would report success before
    /// that part has finished.
    /// </summary>
    public Task ResetAll(IMessageChannel<SuccessfulResult> returnChannel) =>
        Trigger.CreateByCount(6, () => returnChannel.Send(SuccessfulResult.Instance).AsTask())
            .Some()
            .Tap(trigger => Task.WhenAll(
                    _programCodeRepo.Send(new ResetRepository(trigger.Signal)),
                    _functionRepository.Send(new ResetRepository(trigger.Signal)),
                    _functionBlockRepository.Send(new ResetRepository(trigger.Signal)),
                    _debugModeRepository.Send(new ResetRepository(trigger.Signal)),
                    _lspDispatcher.Send(new StopV2(trigger.Signal)),
                    _componentValidationThrottle.Send(new ResetComponentValidationThrottle(trigger.Signal))
                )
            );

    /// <summary>
    /// With a count of 1, success is sent as soon as the function repository signals that its reset
    /// is done.
    /// </summary>
    public Task ResetFunctionRepository(IMessageChannel<SuccessfulResult> returnChannel) =>
        Trigger.CreateByCount(1, () => returnChannel.Send(SuccessfulResult.Instance).AsTask())
            .Some()
            .Tap(trigger => _functionRepository.Send(new ResetRepository(trigger.Signal)));

    /// <summary>
    /// Uses a single-count trigger, so the reply follows the function block repository's one signal.
    /// </summary>
    public Task ResetFunctionBlockRepository(IMessageChannel<SuccessfulResult> returnChannel) =>
        Trigger.CreateByCount(1, () => returnChannel.Send(SuccessfulResult.Instance).AsTask())
            .Some()
            .Tap(trigger => _functionBlockRepository.Send(new ResetRepository(trigger.Signal)));
}
