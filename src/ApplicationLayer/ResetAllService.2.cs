using AgentModel;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using LanguageServerProxy.Messages;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionBlockRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.ProgramCodeRepository;

namespace StEditor.Application.ApplicationLayer;

/// Implementation of the outbound services of the Domain layer
/// This service is responsible for sending messages to the adapter layer.
internal class ResetAllService : IResetAllService
{
   private readonly IAgent _programCodeRepo;
   private readonly IAgent _functionRepository;
   private readonly IAgent _functionBlockRepository;
   private readonly IAgent<ILanguageServerMessage> _lspDispatcher;

   public ResetAllService(IRepositoryAgent<Program> programCodeRepo,
                          IAgent<ILanguageServerMessage> lspDispatcher,
                          IRepositoryAgent<Function> functionRepository, IRepositoryAgent<FunctionBlock> functionBlockRepository)
   {
      _programCodeRepo = programCodeRepo;
      _functionRepository = functionRepository;
      _lspDispatcher = lspDispatcher;
      _functionBlockRepository = functionBlockRepository;
   }

   /// <summary>
   /// The return channel gets SuccessfulResult only once all four participants have signalled the
   /// shared trigger. One participant that never signals keeps the caller waiting.
   /// </summary>
   public Task ResetAll(IMessageChannel<SuccessfulResult> returnChannel)
   {
      // 4 -> if a new component type is created, we HAVE to increase the number of participants
      // here, too. 4 - ProgramRepo, FunctionRepo, FunctionBlockRepo, LspDispatcher
      return Prelude.Some(Trigger.CreateByCount(4, () => returnChannel.Send(SuccessfulResult.Instance).AsTask()))
                    .Tap(trigger =>
                          {
                             // The three repository resets and the language server stop are sent
                             // together, and each is handed the same trigger signal.
                             return Task.WhenAll(_programCodeRepo.Send(new ResetRepository(trigger.Signal)),
                                                 _functionRepository.Send(new ResetRepository(trigger.Signal)),
                                                 _functionBlockRepository.Send(new ResetRepository(trigger.Signal)),
                                                 _lspDispatcher.Send(new StopV2(trigger.Signal)));
                          });
   }

   /// <summary>
   /// Uses a single-count trigger, so the reply follows the function repository's one signal.
   /// </summary>
   public Task ResetFunctionRepository(IMessageChannel<SuccessfulResult> returnChannel)
   {
      return Prelude.Some(Trigger.CreateByCount(1, () => returnChannel.Send(SuccessfulResult.Instance).AsTask()))
                    .Tap(trigger =>
                          {
                             return _functionRepository.Send(new ResetRepository(trigger.Signal));
                          });
   }

   /// <summary>
   /// Uses a single-count trigger, so the reply follows the function block repository's one signal.
   /// </summary>
   public Task ResetFunctionBlockRepository(IMessageChannel<SuccessfulResult> returnChannel)
   {
      return Prelude.Some(Trigger.CreateByCount(1, () => returnChannel.Send(SuccessfulResult.Instance).AsTask()))
                    .Tap(trigger =>
                          {
                             return _functionBlockRepository.Send(new ResetRepository(trigger.Signal));
                          });
   }
}
