/*
 * Holds the shared collaborators that the switch to online debugging needs and gives each new
 * orchestrator those same instances along with a per-call context. The constructor captures the
 * injected agents, repositories and services once. Create then builds a fresh
 * EnableOnlineModeOrchestrator for every context. As a result, orchestrator state is per switch,
 * while the agents and repositories behind it are shared by all switches.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using StEditor.Application.Domain;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

internal sealed class EnableOnlineModeOrchestratorFactory : IEnableOnlineModeOrchestratorFactory
{
    /// <summary>
    /// The InjectAgent attribute tags which reply agent the container binds here, so this parameter
    /// receives the presenter manager rather than any other IReplyAgent.
    /// </summary>
    public EnableOnlineModeOrchestratorFactory(
        IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
        IRepositoryAgent<Program> programCodeRepo, IEventHandler eventHandler, IOnlineVariableAdapter onlineVariableAdapter,
        IReplyAgent<ISerializerMessage> serializer, IRepositoryAgent<DebugMode> debugModeRepository,
        IRepositoryAgent<Function> functionRepository, IRepositoryAgent<FunctionBlock> functionBlockRepository,
        IActualizeBreakpointService actualizeBreakpointService)
    {
        _errorHandler = errorHandler;
        _logAgent = logAgent;
        _presenterManager = presenterManager;
        _programCodeRepo = programCodeRepo;
        _eventHandler = eventHandler;
        _onlineVariableAdapter = onlineVariableAdapter;
        _serializer = serializer;
        _debugModeRepository = debugModeRepository;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _actualizeBreakpointService = actualizeBreakpointService;
    }

    /// <summary>
    /// The fields below are assigned only in the constructor and passed unchanged to every
    /// orchestrator that Create builds.
    /// </summary>
    private IAgent<Exception> _errorHandler;
    private IAgent<LogMessage> _logAgent;
    private IReplyAgent _presenterManager;
    private IRepositoryAgent<Program> _programCodeRepo;
    private IEventHandler _eventHandler;
    private IOnlineVariableAdapter _onlineVariableAdapter;
    private IReplyAgent<ISerializerMessage> _serializer;
    private IRepositoryAgent<DebugMode> _debugModeRepository;
    private IRepositoryAgent<Function> _functionRepository;
    private IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    private IActualizeBreakpointService _actualizeBreakpointService;

    /// <summary>
    /// No caching happens here: two calls with the same context give two independent orchestrators
    /// that share the same dependencies.
    /// </summary>
    public IOrchestrator Create(EnableOnlineModeContext context)
    {
        return new EnableOnlineModeOrchestrator(
            _errorHandler, _logAgent, _presenterManager,
            _programCodeRepo, _eventHandler, _onlineVariableAdapter,
            _serializer, _debugModeRepository, _functionRepository, _functionBlockRepository,
            _actualizeBreakpointService, context);
    }
}
