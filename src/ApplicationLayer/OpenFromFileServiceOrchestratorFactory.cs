/*
 * Builds the sagas that open a component from its files. Every Create method hands the injected
 * collaborators and the per-call context to a new OpenFromFileService and runs the kind's
 * Configure step before returning it, so callers only get a configured orchestrator.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// The factory keeps only collaborators injected once; the per-request context comes in through
/// each Create call, so one factory instance can serve any number of open requests.
/// </summary>
internal sealed class OpenFromFileServiceOrchestratorFactory : IOpenFromFileServiceOrchestratorFactory
{
    /// <summary>
    /// All nine fields are passed unchanged to every orchestrator built here, so those
    /// orchestrators share the same agents, repositories, event store and handlers.
    /// </summary>
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly IReplyAgent<ISerializerMessage> _serializer;
    private readonly IRepositoryAgent<Program> _programRepository;
    private readonly IRepositoryAgent<Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    private readonly IEventStore _eventStore;
    private readonly IEventHandler _eventHandler;
    private readonly IDomainHandlers _domainHandlers;

    public OpenFromFileServiceOrchestratorFactory(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent,
        IReplyAgent<ISerializerMessage> serializer, IRepositoryAgent<Program> programRepository,
        IRepositoryAgent<Function> functionRepository, IRepositoryAgent<FunctionBlock> functionBlockRepository,
        IEventStore eventStore, IEventHandler eventHandler, IDomainHandlers domainHandlers)
    {
        _errorHandler = errorHandler;
        _logAgent = logAgent;
        _serializer = serializer;
        _programRepository = programRepository;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _eventStore = eventStore;
        _eventHandler = eventHandler;
        _domainHandlers = domainHandlers;
    }

    /// <summary>
    /// Configure runs after construction and before the return, so a caller never holds an
    /// orchestrator that has not yet been set up for its kind.
    /// </summary>
    public IOrchestrator CreateForProgram(OpenComponentContext context)
    {
        var orchestrator = Create(context);
        orchestrator.ConfigureForProgram();
        return orchestrator;
    }

    /// <summary>
    /// The order is the same as in CreateForProgram. The three Create methods differ only in which
    /// ConfigureFor call the new OpenFromFileService receives.
    /// </summary>
    public IOrchestrator CreateForFunction(OpenComponentContext context)
    {
        var orchestrator = Create(context);
        orchestrator.ConfigureForFunction();
        return orchestrator;
    }

    public IOrchestrator CreateForFunctionBlock(OpenComponentContext context)
    {
        var orchestrator = Create(context);
        orchestrator.ConfigureForFunctionBlock();
        return orchestrator;
    }

    /// <summary>
    /// This returns the concrete OpenFromFileService, because the public Create methods call its
    /// ConfigureFor methods on it. Each call builds a fresh instance, so saga state is never
    /// carried from one request to the next. The argument order must match that constructor, with
    /// the context last.
    /// </summary>
    private OpenFromFileService Create(OpenComponentContext context) =>
        new(_errorHandler, _logAgent, _serializer, _programRepository, _functionRepository, _functionBlockRepository,
            _eventStore, _eventHandler, _domainHandlers, context);
}
