/*
 * Saves a program, function or function block that is open in the editor. Each public method looks
 * up the component's presenter through the presenter manager, asks that presenter for its current
 * source code and loads the component from its repository. It then sends the serializer agent a
 * message carrying a snapshot of the component, its file name template and the source code. The
 * message holds a callback that leads to OnComponentSerialized, which finds the presenter again,
 * marks it as saved and answers the caller with a success result.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.PresenterManager;

using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;

namespace StEditor.Application.ApplicationLayer;

internal class SaveComponentService : BaseAgent, ISaveComponentService
{
    #region readonly properties

    /// <summary>
    /// One repository agent per component kind; each Save method queries only its own repository
    /// with LoadComponentByComponentUId.
    /// </summary>
    private readonly IRepositoryAgent<Program> _programCodeRepository;
    private readonly IRepositoryAgent<Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    /// <summary>
    /// Receives the SerializeProgram, SerializeFunction and SerializeFunctionBlock messages, whose
    /// callbacks lead to OnComponentSerialized.
    /// </summary>
    private readonly IAgent<ISerializerMessage> _serializerAgent;
    /// <summary>
    /// Resolves a component UId to its presenter; the InjectAgent attribute on the constructor
    /// parameter selects the PresenterManager agent.
    /// </summary>
    private readonly IReplyAgent _presenterManager;

    #endregion

    #region constructor

    /// <summary>
    /// The error handler and log agent go to BaseAgent; the remaining agents are kept for the save
    /// flow.
    /// </summary>
    public SaveComponentService(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent,
        IRepositoryAgent<Program> programCodeRepository, IAgent<ISerializerMessage> serializerAgent,
        [InjectAgent(InjectingAgentType.PresenterManager)]
        IReplyAgent presenterManager,
        IRepositoryAgent<Function> functionRepository, IRepositoryAgent<FunctionBlock> functionBlockRepository) : base(
        errorHandler, logAgent)
    {
        _programCodeRepository = programCodeRepository;
        _serializerAgent = serializerAgent;
        _presenterManager = presenterManager;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
    }

    #endregion

    #region public functions

    /// <summary>
    /// The source code and the loaded program are each turned into options and combined with Lift.
    /// The serializer is only messaged when both are present, so with no source code or no stored
    /// program this path never reaches OnComponentSerialized and sends no success result.
    /// </summary>
    public Task SaveProgramBy(Guid componentUId, ReturnAddressHeader<SuccessfulResult> header) =>
        _presenterManager.Ask<IReplyAgent>(new GetPresenterByComponentUId(componentUId)).AsOption()
            .Tap(presenter => Prelude.Lift(
                (string sourceCode, Program programCode) => _serializerAgent.Send(new SerializeProgram(
                    programCode.CreateSnapshot(), programCode.FileNameTemplate, sourceCode,
                    programSnapshot => OnComponentSerialized(programSnapshot.ProgramComponentUId,
                        header.ReturnChannel))),
                presenter.Ask<string>(new GetSourceCode()).AsOption().Unwrap(),
                _programCodeRepository.Ask(new LoadComponentByComponentUId(componentUId))
                    .AsOption().Unwrap()).Unwrap());
    
    /// <summary>
    /// Same flow as SaveProgramBy, using the function repository and SerializeFunction; the
    /// callback takes the UId from FunctionComponentUId on the snapshot.
    /// </summary>
    public Task SaveFunctionBy(Guid componentUId, ReturnAddressHeader<SuccessfulResult> header) =>
        _presenterManager.Ask<IReplyAgent>(new GetPresenterByComponentUId(componentUId)).AsOption()
            .Tap(presenter => Prelude.Lift(
                        (string sourceCode, Function function) => _serializerAgent.Send(new SerializeFunction(
                            function.CreateSnapshot(), function.FileNameTemplate, sourceCode,
                            functionSnapshot => OnComponentSerialized(functionSnapshot.FunctionComponentUId, header.ReturnChannel))),
                        presenter.Ask<string>(new GetSourceCode()).AsOption().Unwrap(),
                        _functionRepository.Ask(new LoadComponentByComponentUId(componentUId))
                            .AsOption().Unwrap()).Unwrap())
            .Ignore();

    /// <summary>
    /// Same flow as SaveProgramBy, using the function block repository and SerializeFunctionBlock;
    /// the callback takes the UId from FunctionBlockComponentUId.
    /// </summary>
    public Task SaveFunctionBlockBy(Guid componentUId, ReturnAddressHeader<SuccessfulResult> header) =>
        _presenterManager.Ask<IReplyAgent>(new GetPresenterByComponentUId(componentUId)).AsOption()
            .Tap(presenter => Prelude.Lift(
                (string sourceCode, FunctionBlock functionBlock) => _serializerAgent.Send(new SerializeFunctionBlock(
                    functionBlock.CreateSnapshot(), functionBlock.FileNameTemplate, sourceCode,
                    functionBlockSnapshot => OnComponentSerialized(functionBlockSnapshot.FunctionBlockComponentUId,
                        header.ReturnChannel))),
                presenter.Ask<string>(new GetSourceCode()).AsOption().Unwrap(),
                _functionBlockRepository.Ask(new LoadComponentByComponentUId(componentUId))
                    .AsOption().Unwrap()).Unwrap())
            .Ignore();

    #endregion

    #region private functions

    /// <summary>
    /// Looks the presenter up again by the UId read from the snapshot, not the one the Save method
    /// received. Tap sends MarkAsSaved when a presenter is found. MatchAll's callback then sends
    /// the shared SuccessfulResult.Instance on the caller's return channel, wrapped as a task.
    /// </summary>
    private Task OnComponentSerialized(Guid componentUId,
        IMessageChannel<SuccessfulResult> returnChannel) =>
        _presenterManager.Ask<IAgent>(new GetPresenterByComponentUId(componentUId))
            .AsOption()
            .Tap(presenter => presenter.Send(new MarkAsSaved()))
            .MatchAll(() => returnChannel.Send(SuccessfulResult.Instance).AsTask());

    #endregion
}
