/*
 * Builds saga orchestrators that keep a component's name in sync, with one entry point each for
 * programs, functions and function blocks. Every call makes a new SyncComponentNameOrchestrator
 * from the same injected agents and the caller's context, applies the matching configuration to
 * it, and returns it. The agents are shared by every orchestrator this factory creates, but no
 * orchestrator is reused between calls.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.ApplicationLayer
{
    /// <summary>
    /// Holds the repositories and messaging agents that each new orchestrator is built from, so
    /// callers only have to supply the per-request context.
    /// </summary>
    internal sealed class SyncComponentNameOrchestratorFactory : ISyncComponentNameOrchestratorFactory
    {
        private readonly IRepositoryAgent<Program> _programRepository;
        private readonly IAgent<Exception> _errorHandler;
        private readonly IAgent<LogMessage> _logAgent;
        private readonly IReplyAgent _presenterManager;
        private readonly IEventHandler _eventHandler;
        private readonly IDomainHandlers _domainHandlers;
        private readonly IRepositoryAgent<Function> _functionRepo;
        private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
        private readonly IAgent _updateDiagnosticsService;
        private readonly IAgent _componentValidationThrottle;

        /// <summary>
        /// The presenter manager, diagnostics service and validation throttle parameters share the
        /// untyped IAgent or IReplyAgent contracts. InjectAgent marks which agent each of them
        /// receives.
        /// </summary>
        public SyncComponentNameOrchestratorFactory(IRepositoryAgent<Program> programRepository,
            IAgent<Exception> errorHandler,
            IAgent<LogMessage> logAgent,
            [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
            IEventHandler eventHandler,
            IDomainHandlers domainHandlers,
            IRepositoryAgent<Function> functionRepo,
            IRepositoryAgent<FunctionBlock> functionBlockRepo,
            [InjectAgent(InjectingAgentType.UpdateDiagnosticService)]
            IAgent updateDiagnosticsService,
            [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle)
        {
            _programRepository = programRepository;
            _errorHandler = errorHandler;
            _logAgent = logAgent;
            _presenterManager = presenterManager;
            _eventHandler = eventHandler;
            _domainHandlers = domainHandlers;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _updateDiagnosticsService = updateDiagnosticsService;
            _componentValidationThrottle = componentValidationThrottle;
        }

        public IOrchestrator CreateForProgram(SyncComponentNameContext context)
        {
            // The diagnostics service and validation throttle are both IAgent, so swapping their
            // positions here would still compile and send messages to the wrong agent.
            var orchestrator = new SyncComponentNameOrchestrator(_errorHandler, _logAgent, _programRepository,
                _functionRepo, _functionBlockRepo, _presenterManager, _domainHandlers, _eventHandler,
                _updateDiagnosticsService, _componentValidationThrottle, context);
            
            // Wraps the new orchestrator, runs ConfigureForProgram on it, and returns that same
            // instance, so callers always get an orchestrator that is already configured for
            // programs.
            return orchestrator
                .Some()
                .Tap(orchestrator => orchestrator.ConfigureForProgram())
                .Map(orchestrator => orchestrator)
                .Unwrap();
        }

        public IOrchestrator CreateForFunction(SyncComponentNameContext context)
        {
            var orchestrator = new SyncComponentNameOrchestrator(_errorHandler, _logAgent, _programRepository,
                _functionRepo, _functionBlockRepo, _presenterManager, _domainHandlers, _eventHandler,
                _updateDiagnosticsService, _componentValidationThrottle, context);
            
            // Same as the program path, except the orchestrator is configured with
            // ConfigureForFunction.
            return orchestrator
                .Some()
                .Tap(orchestrator => orchestrator.ConfigureForFunction())
                .Map(orchestrator => orchestrator)
                .Unwrap();
        }

        public IOrchestrator CreateForFunctionBlock(SyncComponentNameContext context)
        {
            var orchestrator = new SyncComponentNameOrchestrator(_errorHandler, _logAgent, _programRepository,
                _functionRepo, _functionBlockRepo, _presenterManager, _domainHandlers, _eventHandler,
                _updateDiagnosticsService, _componentValidationThrottle, context);
            
            // Same as the program path, except the orchestrator is configured with
            // ConfigureForFunctionBlock.
            return orchestrator
                .Some()
                .Tap(orchestrator => orchestrator.ConfigureForFunctionBlock())
                .Map(orchestrator => orchestrator)
                .Unwrap();
        }
    }
}
