/*
 * Saves a component by pairing the source text shown in its open editor with the component's
 * stored definition and handing both to the serializer. Each Save method finds the presenter for
 * the component id, asks it for the source code, and loads the component from the repository for
 * its kind. It then sends a snapshot, file name and source to the serializer, together with a
 * callback. When the serializer calls back, OnComponentSerialized finds the presenter again by the
 * id in the snapshot, marks it saved and then answers the caller's return channel.
 */
using AgentModel;
using AgentModel.Messages;
using EditorModule.MessageSystem;
using CommandHeaders = EditorModule.MessageSystem.CommandHeaders;
using FunctionalProgramming;
using Ninject;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Messages;
using PresenterManager = StEditor.Application.Messages.PresenterManager;
using StEditorPresenter = StEditor.Application.Messages.StEditorPresenter;
using System;
using System.Threading.Tasks;
using static FunctionalProgramming.Prelude;
using static StEditor.Application.Domain.Function.Function;

namespace StEditor.Application.ApplicationLayer
{
    /// <summary>
    /// Runs as an agent; the base class receives the error handler and log agent.
    /// </summary>
    internal class SaveComponentService : BaseAgent, ISaveComponentService
    {
        private readonly IRepositoryAgent<Domain.ProgramCode.Program> _programCodeRepository;
        private readonly IRepositoryAgent<Function> _functionRepository;
        private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
        private readonly AgentModel.Contract.IAgent<ISerializerMessage> _serializerAgent;
        /// <summary>
        /// Maps component ids to their editor presenters, and is asked both before serializing and
        /// again after.
        /// </summary>
        private readonly AgentModel.Contract.IReplyAgent _presenterManager;

        public SaveComponentService(
            AgentModel.Contract.IAgent<Exception> errorHandler,
            AgentModel.Contract.IAgent<AgentModel.Contract.LogMessage> logAgent,
            IRepositoryAgent<Domain.ProgramCode.Program> programCodeRepository,
            AgentModel.Contract.IAgent<ISerializerMessage> serializerAgent,
            [InjectAgent(InjectingAgentType.PresenterManager)] AgentModel.Contract.IReplyAgent presenterManager,
            IRepositoryAgent<Function> functionRepository,
            IRepositoryAgent<FunctionBlock> functionBlockRepository) : base(errorHandler, logAgent)
        {
            _programCodeRepository = programCodeRepository;
            _serializerAgent = serializerAgent;
            _presenterManager = presenterManager;
            _functionRepository = functionRepository;
            _functionBlockRepository = functionBlockRepository;
        }

        /// <summary>
        /// If no presenter is found for the id, the Tap body never runs, so nothing is serialized
        /// and the return channel receives nothing.
        /// </summary>
        public Task SaveProgramBy(Guid componentUId, CommandHeaders.ReturnAddressHeader<SuccessfulResult> header)
        {
            return _presenterManager.Ask<AgentModel.Contract.IReplyAgent>(new PresenterManager.GetPresenterByComponentUId(componentUId))
                .AsOption()
                .Tap(presenter => Lift(
                    (string sourceCode, Domain.ProgramCode.Program programCode) =>
                        _serializerAgent.Send(new SerializeProgram(
                            programCode.CreateSnapshot(),
                            programCode.ComponentName.FileName,
                            sourceCode,
                            programSnapshot => OnComponentSerialized(programSnapshot.ProgramComponentUId, header.ReturnChannel))),
                    presenter
                        .Ask<string>(new StEditorPresenter.GetSourceCode())
                        .AsOption()
                        .Unwrap(),
                    _programCodeRepository
                        .Ask(new LoadComponentByComponentUId(componentUId))
                        .AsOption()
                        .Unwrap())
                    .Unwrap());
        }

        /// <summary>
        /// Same flow as SaveProgramBy, using the function repository and the SerializeFunction
        /// message; the result passes through Ignore before being returned.
        /// </summary>
        public Task SaveFunctionBy(Guid componentUId, CommandHeaders.ReturnAddressHeader<SuccessfulResult> header)
        {
            return _presenterManager.Ask<AgentModel.Contract.IReplyAgent>(new PresenterManager.GetPresenterByComponentUId(componentUId))
                .AsOption()
                .Tap(presenter => Lift(
                    (string sourceCode, Function function) =>
                        _serializerAgent.Send(new SerializeFunction(
                            function.CreateSnapshot(),
                            function.ComponentName.FileName,
                            sourceCode,
                            functionSnapshot => OnComponentSerialized(functionSnapshot.FunctionComponentUId, header.ReturnChannel))),
                    presenter
                        .Ask<string>(new StEditorPresenter.GetSourceCode())
                        .AsOption()
                        .Unwrap(),
                    _functionRepository
                        .Ask(new LoadComponentByComponentUId(componentUId))
                        .AsOption()
                        .Unwrap())
                    .Unwrap()).Ignore();
        }

        /// <summary>
        /// Function-block variant of the same flow, using the function block repository and
        /// SerializeFunctionBlock.
        /// </summary>
        public Task SaveFunctionBlockBy(Guid componentUId, CommandHeaders.ReturnAddressHeader<SuccessfulResult> header)
        {
            return _presenterManager.Ask<AgentModel.Contract.IReplyAgent>(new PresenterManager.GetPresenterByComponentUId(componentUId))
                .AsOption()
                .Tap(presenter => Lift(
                    (string sourceCode, FunctionBlock functionBlock) =>
                        _serializerAgent.Send(new SerializeFunctionBlock(
                            functionBlock.CreateSnapshot(),
                            functionBlock.ComponentName.FileName,
                            sourceCode,
                            functionBlockSnapshot => OnComponentSerialized(functionBlockSnapshot.FunctionBlockComponentUId, header.ReturnChannel))),
                    presenter
                        .Ask<string>(new StEditorPresenter.GetSourceCode())
                        .AsOption()
                        .Unwrap(),
                    _functionBlockRepository
                        .Ask(new LoadComponentByComponentUId(componentUId))
                        .AsOption()
                        .Unwrap())
                    .Unwrap()).Ignore();
        }

        /// <summary>
        /// Second stage of every save: tells the component's editor view it is saved, then reports
        /// success.
        /// </summary>
        private Task OnComponentSerialized(Guid componentUId, EditorModule.MessageSystem.IMessageChannel<SuccessfulResult> returnChannel)
        {
            return _presenterManager.Ask<AgentModel.Contract.IAgent>(new PresenterManager.GetPresenterByComponentUId(componentUId))
                .AsOption()
                .Tap(presenter =>
                {
                    // Fetched as a plain IAgent, since only a one-way Send follows and no reply is
                    // needed.
                    return presenter.Send(new StEditorPresenter.MarkAsSaved());
                })
                .MatchAll(() =>
                {
                    // SuccessfulResult.Instance is a single shared value, and AsTask turns the
                    // channel send into the Task this method returns.
                    return returnChannel.Send(SuccessfulResult.Instance).AsTask();
                });
        }
    }
}
