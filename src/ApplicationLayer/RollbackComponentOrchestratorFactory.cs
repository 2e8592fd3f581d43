/*
 * Builds rollback orchestrators for the three component kinds: programs, functions and function
 * blocks. The factory holds the injected agents, repositories and services. Every Create method
 * hands those same instances, plus the per-call context, to a new RollbackComponentOrchestrator,
 * so all orchestrators it makes share these collaborators. Each method then runs the kind-specific
 * Configure step on the new orchestrator before returning it as IOrchestrator, so callers only
 * ever receive a configured orchestrator.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using LanguageServerProxy.Messages;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Messages;
using System;
using System.Collections.Immutable;
using static FunctionalProgramming.Prelude;
using static StEditor.Application.ApplicationLayer.RollbackComponentOrchestrator;

namespace StEditor.Application.ApplicationLayer;

internal sealed class RollbackComponentOrchestratorFactory : IRollbackComponentOrchestratorFactory
{
    private readonly IReplyAgent<ISerializerMessage> _serializerAgent;
    private readonly IAgent<ILanguageServerMessage> _lspDispatcher;
    private readonly IAgent<Exception> _errorHandler;
    private readonly IRepositoryAgent<Domain.ProgramCode.Program> _programRepository;
    private readonly IEventHandler _eventHandler;
    private readonly IDomainHandlers _domainHandlers;
    private readonly IEventStore _eventStore;
    private readonly IAgent<LogMessage> _logAgent;
    /// <summary>
    /// This is an untyped reply agent. Only the InjectAgent attribute on the constructor parameter
    /// tells it apart from the presenter manager, which has the same type.
    /// </summary>
    private readonly IReplyAgent _variableTypeRepository;
    private readonly IValidateVariablesService _validateVariablesService;
    private readonly IRepositoryAgent<Domain.Function.Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    /// <summary>
    /// This untyped agent and the throttle below are told apart only by their InjectAgent
    /// attributes.
    /// </summary>
    private readonly IAgent _updateDiagnosticService;
    private readonly IAgent _componentValidationThrottle;
    private readonly IReplyAgent _presenterManager;

    /// <summary>
    /// Ninject resolves these parameters, and the InjectAgent attributes pick which registered
    /// agent fills each untyped IAgent or IReplyAgent slot.
    /// </summary>
    public RollbackComponentOrchestratorFactory(
        IReplyAgent<ISerializerMessage> serializerAgent,
        IAgent<ILanguageServerMessage> lspDispatcher,
        IAgent<Exception> errorHandler,
        IRepositoryAgent<Domain.ProgramCode.Program> programRepository,
        IEventHandler eventHandler,
        IDomainHandlers domainHandlers,
        IEventStore eventStore,
        IAgent<LogMessage> logAgent,
        [InjectAgent(InjectingAgentType.VariableTypeRepository)] IReplyAgent variableTypeRepository,
        IValidateVariablesService validateVariablesService,
        IRepositoryAgent<Domain.Function.Function> functionRepository,
        IRepositoryAgent<FunctionBlock> functionBlockRepository,
        [InjectAgent(InjectingAgentType.UpdateDiagnosticService)] IAgent updateDiagnosticService,
        [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager)
    {
        _serializerAgent = serializerAgent;
        _lspDispatcher = lspDispatcher;
        _errorHandler = errorHandler;
        _programRepository = programRepository;
        _eventHandler = eventHandler;
        _domainHandlers = domainHandlers;
        _eventStore = eventStore;
        _logAgent = logAgent;
        _variableTypeRepository = variableTypeRepository;
        _validateVariablesService = validateVariablesService;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _updateDiagnosticService = updateDiagnosticService;
        _componentValidationThrottle = componentValidationThrottle;
        _presenterManager = presenterManager;
    }

    public IOrchestrator CreateForProgram(RollbackComponentContext context)
    {
        // The arguments are positional and do not follow the field order. Several share a type
        // (two IReplyAgent, two IAgent), so a swap here still compiles but wires the wrong agent.
        // Some always holds a value because new never yields null, so the Unwrap below always has
        // a value to return.
        var orchestrator = Some(new RollbackComponentOrchestrator(
            _errorHandler,
            _logAgent,
            _programRepository,
            _eventHandler,
            _domainHandlers,
            _eventStore,
            _variableTypeRepository,
            _functionRepository,
            _functionBlockRepository,
            _validateVariablesService,
            _updateDiagnosticService,
            _componentValidationThrottle,
            _presenterManager,
            context,
            _serializerAgent,
            _lspDispatcher));

        // Tap runs the configuration for its side effect and passes the same orchestrator on, and
        // Map only widens it to the interface.
        return orchestrator
            .Tap(orchestrator =>
            {
                // Applies the program-specific configuration; callers get the orchestrator only
                // after this call.
                orchestrator.ConfigureForProgram();
            })
            .Map(orchestrator => (IOrchestrator)orchestrator)
            .Unwrap();
    }

    /// <summary>
    /// Same construction as CreateForProgram: a fresh orchestrator per call, differing only in the
    /// Configure step.
    /// </summary>
    public IOrchestrator CreateForFunction(RollbackComponentContext context)
    {
        var orchestrator = Some(new RollbackComponentOrchestrator(
            _errorHandler,
            _logAgent,
            _programRepository,
            _eventHandler,
            _domainHandlers,
            _eventStore,
            _variableTypeRepository,
            _functionRepository,
            _functionBlockRepository,
            _validateVariablesService,
            _updateDiagnosticService,
            _componentValidationThrottle,
            _presenterManager,
            context,
            _serializerAgent,
            _lspDispatcher));

        return orchestrator
            .Tap(orchestrator =>
            {
                // Applies the function-specific setup before the orchestrator leaves this method.
                orchestrator.ConfigureForFunction();
            })
            .Map(orchestrator => (IOrchestrator)orchestrator)
            .Unwrap();
    }

    /// <summary>
    /// Same pattern for function blocks; the context is the only per-call input.
    /// </summary>
    public IOrchestrator CreateForFunctionBlock(RollbackComponentContext context)
    {
        var orchestrator = Some(new RollbackComponentOrchestrator(
            _errorHandler,
            _logAgent,
            _programRepository,
            _eventHandler,
            _domainHandlers,
            _eventStore,
            _variableTypeRepository,
            _functionRepository,
            _functionBlockRepository,
            _validateVariablesService,
            _updateDiagnosticService,
            _componentValidationThrottle,
            _presenterManager,
            context,
            _serializerAgent,
            _lspDispatcher));

        return orchestrator
            .Tap(orchestrator =>
            {
                // Applies the function-block-specific setup before the caller sees the
                // orchestrator.
                orchestrator.ConfigureForFunctionBlock();
            })
            .Map(orchestrator => (IOrchestrator)orchestrator)
            .Unwrap();
    }
}
