/*
 * Builds the orchestrators that rename a program, a function or a function block. The factory
 * receives its repositories, agents and services once, through dependency injection. It hands that
 * same set to every orchestrator it creates, together with the RenameComponentContext of the
 * current request. Each create method builds a new orchestrator, runs the matching configure step
 * on it, and returns it as an IOrchestrator.
 */
using StEditor.Application.Domain.DebugMode;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using LanguageServerProxy.Messages;
using StEditor.Application.Messages;
using EditorModule.MessageSystem;
using System;
using FunctionalProgramming;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using AgentModel.Messages;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.ApplicationLayer;

// Implementierung des Orchestrator-Factory-Interfaces
internal sealed class RenameComponentOrchestratorFactory : IRenameComponentOrchestratorFactory
{
    /// <summary>
    /// These references are shared by every orchestrator this factory creates, and none of them is
    /// reassigned after construction.
    /// </summary>
    private readonly IRepositoryAgent<Program> programRepository;
    private readonly IAgent<Exception> errorHandler;
    private readonly IAgent<LogMessage> logAgent;
    private readonly IReplyAgent<ISerializerMessage> serializeAgent;
    private readonly IReplyAgent presenterManager;
    private readonly IEventHandler eventHandler;
    private readonly IDomainHandlers domainHandlers;
    private readonly IAgent<ILanguageServerMessage> lspDispatcher;
    private readonly IRepositoryAgent<Function> functionRepo;
    private readonly IRepositoryAgent<FunctionBlock> functionBlockRepo;
    /// <summary>
    /// These two are untyped agents, so only the InjectAgent attribute on their constructor
    /// parameters tells them apart.
    /// </summary>
    private readonly IAgent updateDiagnosticService;
    private readonly IAgent componentValidationThrottle;
    private readonly IRepositoryAgent<DebugMode> debugModeRepository;

    /// <summary>
    /// Several agents share the untyped IAgent and IReplyAgent interfaces, so the InjectAgent
    /// attributes choose which registered agent fills each such parameter.
    /// </summary>
    public RenameComponentOrchestratorFactory(
        IRepositoryAgent<Program> programRepository,
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IReplyAgent<ISerializerMessage> serializeAgent,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
        IEventHandler eventHandler,
        IDomainHandlers domainHandlers,
        IAgent<ILanguageServerMessage> lspDispatcher,
        IRepositoryAgent<Function> functionRepo,
        IRepositoryAgent<FunctionBlock> functionBlockRepo,
        [InjectAgent(InjectingAgentType.UpdateDiagnosticService)] IAgent updateDiagnosticService,
        [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
        IRepositoryAgent<DebugMode> debugModeRepository)
    {
        this.programRepository = programRepository;
        this.errorHandler = errorHandler;
        this.logAgent = logAgent;
        this.serializeAgent = serializeAgent;
        this.presenterManager = presenterManager;
        this.eventHandler = eventHandler;
        this.domainHandlers = domainHandlers;
        this.lspDispatcher = lspDispatcher;
        this.functionRepo = functionRepo;
        this.functionBlockRepo = functionBlockRepo;
        this.updateDiagnosticService = updateDiagnosticService;
        this.componentValidationThrottle = componentValidationThrottle;
        this.debugModeRepository = debugModeRepository;
    }

    /// <summary>
    /// Each call builds a new orchestrator, so no state carries over from one rename to the next.
    /// ConfigureForProgram runs on it before it is returned, so a caller always gets an
    /// orchestrator that is already configured.
    /// </summary>
    public IOrchestrator CreateForProgram(RenameComponentContext context) =>
        new RenameComponentOrchestrator(
                errorHandler, logAgent, programRepository, context, serializeAgent, presenterManager,
                eventHandler, domainHandlers, lspDispatcher, functionRepo, functionBlockRepo,
                updateDiagnosticService, componentValidationThrottle, debugModeRepository
            )
            .Some()
            .Tap(orchestrator => orchestrator.ConfigureForProgram())
            .Map(orchestrator => orchestrator)
            .Unwrap();

    /// <summary>
    /// The dependencies and construction are the same as in CreateForProgram; only the configure
    /// step differs, here ConfigureForFunction.
    /// </summary>
    public IOrchestrator CreateForFunction(RenameComponentContext context) =>
        new RenameComponentOrchestrator(
                errorHandler, logAgent, programRepository, context, serializeAgent, presenterManager,
                eventHandler, domainHandlers, lspDispatcher, functionRepo, functionBlockRepo,
                updateDiagnosticService, componentValidationThrottle, debugModeRepository
            )
            .Some()
            .Tap(orchestrator => orchestrator.ConfigureForFunction())
            .Map(orchestrator => orchestrator)
            .Unwrap();

    /// <summary>
    /// The dependencies and construction are again the same; ConfigureForFunctionBlock is applied
    /// before the instance is returned.
    /// </summary>
    public IOrchestrator CreateForFunctionBlock(RenameComponentContext context) =>
        new RenameComponentOrchestrator(
                errorHandler, logAgent, programRepository, context, serializeAgent, presenterManager,
                eventHandler, domainHandlers, lspDispatcher, functionRepo, functionBlockRepo,
                updateDiagnosticService, componentValidationThrottle, debugModeRepository
            )
            .Some()
            .Tap(orchestrator => orchestrator.ConfigureForFunctionBlock())
            .Map(orchestrator => orchestrator)
            .Unwrap();
}
