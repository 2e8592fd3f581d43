/*
 * Builds a verification orchestrator for one request from the repositories and agents the factory
 * received by injection plus the caller's context, and configures it for the component kind
 * requested. Each call creates a fresh instance, so the committed flag, component name and failure
 * reason of one run are never shared with another. The three Create methods build the same object
 * and differ only in which Configure method they call before returning it.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using FunctionalProgramming;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

internal class VerifyComponentOrchestratorFactory : IVerifyComponentOrchestratorFactory
{
    /// <summary>
    /// The keyed attributes choose which registered agent fills each IAgent or IReplyAgent
    /// parameter. The orchestrator is constructed directly with new, so its own constructor
    /// attributes play no part and it receives these instances.
    /// </summary>
    public VerifyComponentOrchestratorFactory(
        IAgent<Exception> errorHandler,
        IRepositoryAgent<Program> programCodeRepository,
        IRepositoryAgent<Function> functionRepository,
        IRepositoryAgent<FunctionBlock> functionBlockRepository,
        IAgent<LogMessage> logAgent,
        IEventHandler eventHandler,
        [InjectAgent(InjectingAgentType.UpdateDiagnosticService)] IAgent requestDiagnosticsService,
        [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager)
    {
        _errorHandler = errorHandler;
        _programCodeRepository = programCodeRepository;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _logAgent = logAgent;
        // The agent injected under the diagnostic service key is handed to each orchestrator as
        // the service its RequestDiagnostics step sends to.
        _updateDiagnosticService = requestDiagnosticsService;
        _componentValidationThrottle = componentValidationThrottle;
        _presenterManager = presenterManager;
    }

    public IOrchestrator CreateForProgram(VerifyComponentContext context)
    {
        // The instance is wrapped in Some only to chain the configure call: Tap runs
        // ConfigureForProgram on it, Map returns it unchanged, and Unwrap hands it back as
        // IOrchestrator.
        Option<VerifyComponentOrchestrator> orchestrator = Prelude.Some(new VerifyComponentOrchestrator(
            _errorHandler,
            _logAgent,
            _programCodeRepository,
            _functionRepository,
            _functionBlockRepository,
            _updateDiagnosticService,
            _componentValidationThrottle,
            _presenterManager,
            context));

        return orchestrator
            .Tap(orchestrator => orchestrator.ConfigureForProgram())
            .Map(orchestrator => orchestrator)
            .Unwrap();
    }

    public IOrchestrator CreateForFunction(VerifyComponentContext context)
    {
        // Same construction as CreateForProgram, except that ConfigureForFunction makes the load
        // step read the function repository and record the function plugin name.
        Option<VerifyComponentOrchestrator> orchestrator = Prelude.Some(new VerifyComponentOrchestrator(
            _errorHandler,
            _logAgent,
            _programCodeRepository,
            _functionRepository,
            _functionBlockRepository,
            _updateDiagnosticService,
            _componentValidationThrottle,
            _presenterManager,
            context));

        return orchestrator
            .Tap(orchestrator => orchestrator.ConfigureForFunction())
            .Map(orchestrator => orchestrator)
            .Unwrap();
    }

    public IOrchestrator CreateForFunctionBlock(VerifyComponentContext context)
    {
        // Same construction again, except that ConfigureForFunctionBlock makes the load step read
        // the function block repository.
        Option<VerifyComponentOrchestrator> orchestrator = Prelude.Some(new VerifyComponentOrchestrator(
            _errorHandler,
            _logAgent,
            _programCodeRepository,
            _functionRepository,
            _functionBlockRepository,
            _updateDiagnosticService,
            _componentValidationThrottle,
            _presenterManager,
            context));

        return orchestrator
            .Tap(orchestrator => orchestrator.ConfigureForFunctionBlock())
            .Map(orchestrator => orchestrator)
            .Unwrap();
    }

    /// <summary>
    /// Set once in the constructor and passed to every orchestrator this factory creates.
    /// </summary>
    private IAgent<Exception> _errorHandler;
    private IRepositoryAgent<Program> _programCodeRepository;
    private IRepositoryAgent<Function> _functionRepository;
    private IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    private IAgent<LogMessage> _logAgent;
    private IAgent _updateDiagnosticService;
    private IAgent _componentValidationThrottle;
    private IReplyAgent _presenterManager;
}
