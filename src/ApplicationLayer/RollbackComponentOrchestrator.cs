/*
 * Rolls a program, function or function block back to its latest event-store snapshot by running
 * an ordered list of saga steps. One Configure method picks the step list for the component kind.
 * The load steps store the current name and the snapshot in Option fields. The pivoting step
 * applies the rename, and for programs the variable plan, inside a repository update and publishes
 * the recorded domain events. Later steps reopen the document in the language server, report name
 * clashes, reply to the caller and request diagnostics. Steps share data only through these
 * fields, so each step relies on earlier ones having filled them, and completion or failure always
 * ends by completing the context header.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Implementations.Saga;
using AgentModel.Messages.EventStore;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using LanguageServerProxy.Messages;
using LanguageServerProxy.Messages.Commands;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionBlockRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Messages.VariableTypeRepository;
using UniformResourceName;
using static FunctionalProgramming.Prelude;
using ComponentNameChangedEvent = EditorModule.Messages.Events.ComponentNameChangedEvent;
using VariableAddedEvent = EditorModule.Messages.Events.VariableAddedEvent;
using VariableChangedEvent = EditorModule.Messages.Events.VariableChangedEvent;
using VariableRemovedEvent = EditorModule.Messages.Events.VariableRemovedEvent;
using NameMismatchWithFileNameDetected = StEditor.Application.Domain.Events.NameMismatchWithFileNameDetected;
using LoadAllVariableTypes = StEditor.Application.Messages.VariableTypeRepository.LoadAllVariableTypes;
using Variable = StEditor.Application.Domain.ProgramCode.Variable;
using ChangeVariableByUId = StEditor.Application.Domain.ProgramCode.Commands.ChangeVariableByUId;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// One instance serves the single rollback request described by _context. Each Configure method
/// registers a complete step sequence on its own.
/// </summary>
internal sealed class RollbackComponentOrchestrator : Orchestrator
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IRepositoryAgent<Program> _programCodeRepository;
    private readonly IRepositoryAgent<Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    /// <summary>
    /// Untyped reply agent, asked only for the full list of variable types.
    /// </summary>
    private readonly IReplyAgent _variableTypeRepository;
    private readonly IEventStore _eventStore;
    private readonly IDomainHandlers _domainHandlers;
    private readonly IEventHandler _eventHandler;
    private readonly IValidateVariablesService _validateVariablesService;
    private readonly IAgent _updateDiagnosticService;
    private readonly IAgent _componentValidationThrottle;
    private readonly IReplyAgent _presenterManager;
    private readonly RollbackComponentContext _context;
    private readonly IReplyAgent<ISerializerMessage> _serializerAgent;
    private readonly IAgent<ILanguageServerMessage> _lspDispatcher;

    /// <summary>
    /// Filled only in the program sequence and read each time a VariableChanged event triggers a
    /// validation of the program.
    /// </summary>
    private Option<IEnumerable<VariableType>> _variableTypes;
    /// <summary>
    /// Name of the component as loaded before the rollback; CheckNameConflicts compares it with
    /// _nameAfterRollback.
    /// </summary>
    private Option<Name> _oldName;
    /// <summary>
    /// Only the snapshot field matching the configured component kind is ever filled; the others
    /// stay None.
    /// </summary>
    private Option<ProgramSnapshot> _lastSavedProgramSnapshot;
    private Option<FunctionSnapshot> _lastSavedFunctionSnapshot;
    private Option<FunctionBlockSnapshot> _lastSavedFunctionBlockSnapshot;
    /// <summary>
    /// Set at the end of the pivot callback and then used for the language server file identifier,
    /// the conflict check and the diagnostics request.
    /// </summary>
    private Option<Name> _nameAfterRollback;
    /// <summary>
    /// Computed in AnalyzeVariables before the pivot, so the repository update callback only has to
    /// apply it.
    /// </summary>
    private Option<VariablesRollbackPlan> _variablesRollbackPlan;
    private Option<ProjectComponent> _componentAfterRollback;
    /// <summary>
    /// Set at the start of each pivot callback, before any event is dispatched, because the event
    /// handlers unwrap it when they run.
    /// </summary>
    private Option<Urn> _senderPluginUrn;
    /// <summary>
    /// Set only by the HandleFailure functions of the rollback steps; OnSagaFailed sends it back to
    /// the caller.
    /// </summary>
    private Option<Exception> _exception;
    /// <summary>
    /// Becomes true once the success result has been sent, so a failure in a later step does not
    /// send a second, error, reply.
    /// </summary>
    private bool _rollbackWasCommitted;

    public RollbackComponentOrchestrator(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent,
        IRepositoryAgent<Program> programRepository, IEventHandler eventHandler, IDomainHandlers domainHandlers,
        IEventStore eventStore, IReplyAgent variableTypeRepository, IRepositoryAgent<Function> functionRepository,
        IRepositoryAgent<FunctionBlock> functionBlockRepository,
        IValidateVariablesService validateVariablesService,
        [InjectAgent(InjectingAgentType.UpdateDiagnosticService)] IAgent updateDiagnosticService,
        [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
        RollbackComponentContext context,
        IReplyAgent<ISerializerMessage> serializerAgent, IAgent<ILanguageServerMessage> lspDispatcher)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _programCodeRepository = programRepository;
        _eventHandler = eventHandler;
        _domainHandlers = domainHandlers;
        _eventStore = eventStore;
        _updateDiagnosticService = updateDiagnosticService;
        _componentValidationThrottle = componentValidationThrottle;
        _context = context;
        _serializerAgent = serializerAgent;
        _lspDispatcher = lspDispatcher;
        _presenterManager = presenterManager;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _validateVariablesService = validateVariablesService;
        _variableTypeRepository = variableTypeRepository;
    }

    /// <summary>
    /// Programs get two extra steps before the pivot: loading variable types and building the
    /// variable plan. AnalyzeVariables must follow the snapshot load because it unwraps
    /// _lastSavedProgramSnapshot.
    /// </summary>
    internal void ConfigureForProgram()
    {
        AddReadOnlyStep(nameof(LoadVariableTypes), LoadVariableTypes);
        AddReadOnlyStep("LoadLastSavedSnapshot", LoadLastSavedProgramSnapshot);
        AddReadOnlyStep(nameof(AnalyzeVariables), AnalyzeVariables);
        AddPivotingStep(nameof(RollbackProgram), RollbackProgram, null);
        AddRepeatableStep(nameof(NotifyLspAboutRollback), NotifyLspAboutRollback);
        AddReadOnlyStep(nameof(CheckProgramNameConflicts), CheckProgramNameConflicts);
        AddRepeatableStep(nameof(CommitSuccessRollback), CommitSuccessRollback);
        AddReadOnlyStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    /// <summary>
    /// Functions and function blocks roll back only their name, so their sequences have no variable
    /// steps.
    /// </summary>
    internal void ConfigureForFunction()
    {
        AddReadOnlyStep(nameof(LoadLastSavedFunctionSnapshot), LoadLastSavedFunctionSnapshot);
        AddPivotingStep(nameof(RollbackFunction), RollbackFunction, null);
        AddRepeatableStep(nameof(NotifyLspAboutRollback), NotifyLspAboutRollback);
        AddReadOnlyStep(nameof(CheckFunctionNameConflicts), CheckFunctionNameConflicts);
        AddRepeatableStep(nameof(CommitSuccessRollback), CommitSuccessRollback);
        AddReadOnlyStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    internal void ConfigureForFunctionBlock()
    {
        AddReadOnlyStep(nameof(LoadLastSavedFunctionBlockSnapshot), LoadLastSavedFunctionBlockSnapshot);
        AddPivotingStep(nameof(RollbackFunctionBlock), RollbackFunctionBlock, null);
        AddRepeatableStep(nameof(NotifyLspAboutRollback), NotifyLspAboutRollback);
        AddReadOnlyStep(nameof(CheckFunctionBlockNameConflicts), CheckFunctionBlockNameConflicts);
        AddRepeatableStep(nameof(CommitSuccessRollback), CommitSuccessRollback);
        AddReadOnlyStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    /// <summary>
    /// Loads the function by component UId and records its name, then asks the event store for the
    /// latest snapshot keyed by the function's UniqueId. A missing function or snapshot throws
    /// InvalidOperationException, which TryCatch turns into a send to the error handler followed by
    /// SagaFailure.
    /// </summary>
    private Task LoadLastSavedFunctionSnapshot()
    {
        return TryCatch(() => _functionRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(function => _oldName = function.ComponentName)
                .Tap(function => _eventStore.Ask<FunctionSnapshot>(new GetLatestSnapshot(function.UniqueId.ToString()))
                    .AsOption()
                    .IfNone(() => throw new InvalidOperationException())
                    .Tap(snapshot => _lastSavedFunctionSnapshot = snapshot)
                    .Ignore()))
            .Match(
                _ => ContinueSaga(),
                error => _errorHandler.Send(error).Then(SagaFailure));
    }

    /// <summary>
    /// Same pattern as the function load; the snapshot key is the block's UniqueId string, not the
    /// component UId.
    /// </summary>
    private Task LoadLastSavedFunctionBlockSnapshot()
    {
        return TryCatch(() => _functionBlockRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(functionBlock => _oldName = functionBlock.ComponentName)
                .Tap(functionBlock => _eventStore.Ask<FunctionBlockSnapshot>(new GetLatestSnapshot(functionBlock.UniqueId.ToString()))
                    .AsOption()
                    .IfNone(() => throw new InvalidOperationException())
                    .Tap(snapshot => _lastSavedFunctionBlockSnapshot = snapshot)
                    .Ignore()))
            .Match(
                _ => ContinueSaga(),
                error => _errorHandler.Send(error).Then(SagaFailure));
    }

    /// <summary>
    /// Sends an update command for the component UId. ApplyLastSavedSnapshot mutates the loaded
    /// function, and ContinueSaga and HandleFailure are the continuations for the result.
    /// </summary>
    private Task RollbackFunction()
    {
        return _functionRepository.Send(new UpdateFunctionByComponentUId(
            _context.ComponentUId,
            ApplyLastSavedSnapshot,
            null,
            ContinueSaga,
            HandleFailure));

        Task ApplyLastSavedSnapshot(Function function)
        {
            // Renames only when the names differ ignoring case. For example, "MotorCtrl" against a
            // snapshot "motorctrl" leaves the name as is, and no handlers are registered and no
            // events are dispatched. A rename combines the snapshot name with the current
            // FileName, so the file name itself is kept. FunctionRenamed becomes a
            // ComponentNameChangedEvent and a detected name/file mismatch becomes its own event.
            return _lastSavedFunctionSnapshot
                .ThrowIfNone<InvalidOperationException>()
                .Tap(lastSavedSnapshot =>
                {
                    // Must precede the rename handlers, which unwrap this URN when the recorded
                    // events are sent.
                    _senderPluginUrn = Urn.FromNss(Constants.FunctionPluginName);
                })
                .Tap(lastSavedSnapshot => Some(Unit.Default)
                    .Where(_ => !string.Equals(function.ComponentName.Value, lastSavedSnapshot.Name.Value,
                        StringComparison.OrdinalIgnoreCase))
                    .Map(_ => function.ComponentName.FileName)
                    .Tap(lastFileName => function.Execute(new Rename(lastSavedSnapshot.Name.WithFileName(lastFileName))))
                    .Map(_ => _domainHandlers.RegisterTransactionalHandler<FunctionRenamed>(ev =>
                            _eventHandler.Send(new ComponentNameChangedEvent
                            {
                                Component = new FunctionComponent { UniqueId = ev.ComponentUId },
                                SenderPluginUrn = _senderPluginUrn.Unwrap(),
                                OldName = ev.OldName.Value
                            }))
                        .AddTransactionalHandler<NameMismatchWithFileNameDetected>(
                            HandleNameMismatchWithFileNameDetected(),
                            _domainHandlers))
                    .Tap(handler => handler.SendAllRecordedEvents(function))
                    .Ignore())
                .Tap(lastSavedSnapshot =>
                {
                    // Built from the function after the possible rename, so Name is the restored
                    // name, or the unchanged current name when only the case differed.
                    _componentAfterRollback = new FunctionComponent
                    {
                        UniqueId = function.FunctionComponentUId, Name = function.ComponentName.Value
                    };
                })
                .Tap(lastSavedSnapshot => { _nameAfterRollback = function.ComponentName; })
                .Ignore();
        }

        // Stores the exception before failing the saga so OnSagaFailed can return it to the
        // caller.
        Task HandleFailure(Exception ex)
        {
            return _errorHandler.Send(ex)
                .Then(() => _exception = ex)
                .Then(SagaFailure);
        }
    }

    private Task RollbackFunctionBlock()
    {
        return _functionBlockRepository.Send(new UpdateFunctionBlockByComponentUId(
            _context.ComponentUId,
            ApplyLastSavedSnapshot,
            null,
            ContinueSaga,
            HandleFailure));

        // Mirrors the function callback: a case-insensitive comparison, a rename that keeps the
        // current file name, and FunctionBlockRenamed published as ComponentNameChangedEvent.
        Task ApplyLastSavedSnapshot(FunctionBlock functionBlock)
        {
            return _lastSavedFunctionBlockSnapshot
                .ThrowIfNone<InvalidOperationException>()
                .Tap(lastSavedSnapshot =>
                {
                    _senderPluginUrn = Urn.FromNss(Constants.FunctionBlockPluginName);
                })
                .Tap(lastSavedSnapshot => Some(Unit.Default)
                    .Where(_ => !string.Equals(functionBlock.ComponentName.Value, lastSavedSnapshot.Name.Value,
                        StringComparison.OrdinalIgnoreCase))
                    .Map(_ => functionBlock.ComponentName.FileName)
                    .Tap(lastFileName => functionBlock.Execute(new Rename(lastSavedSnapshot.Name.WithFileName(lastFileName))))
                    .Map(_ => _domainHandlers
                        .RegisterTransactionalHandler<FunctionBlockRenamed>(ev =>
                            _eventHandler.Send(new ComponentNameChangedEvent
                            {
                                Component = new FunctionBlockComponent { UniqueId = ev.ComponentUId },
                                SenderPluginUrn = _senderPluginUrn.Unwrap(),
                                OldName = ev.OldName.Value
                            }))
                        .AddTransactionalHandler<NameMismatchWithFileNameDetected>(
                            HandleNameMismatchWithFileNameDetected(),
                            _domainHandlers))
                    .Tap(handler => handler.SendAllRecordedEvents(functionBlock))
                    .Ignore())
                .Tap(lastSavedSnapshot =>
                {
                    // Holds the post-rollback name that CommitSuccessRollback returns to the
                    // caller.
                    _componentAfterRollback = new FunctionBlockComponent
                    {
                        UniqueId = functionBlock.FunctionBlockComponentUId, Name = functionBlock.ComponentName.Value
                    };
                })
                .Tap(lastSavedSnapshot => { _nameAfterRollback = functionBlock.ComponentName; })
                .Ignore();
        }

        // Records the exception for OnSagaFailed, as in the other rollback steps.
        Task HandleFailure(Exception ex)
        {
            return _errorHandler.Send(ex)
                .Then(() => _exception = ex)
                .Then(SagaFailure);
        }
    }

    /// <summary>
    /// The types are needed later to validate the program when VariableChanged events are handled.
    /// A missing reply throws inside TryCatch and fails the saga.
    /// </summary>
    private Task LoadVariableTypes()
    {
        return TryCatch(() => _variableTypeRepository.Ask<IEnumerable<VariableType>>(new LoadAllVariableTypes())
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(types => _variableTypes = types.AsOption()))
            .Match(
                _ => ContinueSaga(),
                error => _errorHandler.Send(error).Then(SagaFailure));
    }

    private Task LoadLastSavedProgramSnapshot()
    {
        return TryCatch(() => _programCodeRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(program => _oldName = program.ComponentName)
                .Tap(program => _eventStore.Ask<ProgramSnapshot>(new GetLatestSnapshot(program.UniqueId.ToString()))
                    .AsOption()
                    .IfNone(() => throw new InvalidOperationException())
                    .Tap(snapshot => _lastSavedProgramSnapshot = snapshot)
                    .Ignore()))
            .Match(
                _ => ContinueSaga(),
                error => _errorHandler.Send(error).Then(SagaFailure));
    }

    /// <summary>
    /// Reloads the current program and diffs its variables against the snapshot. A duplicate
    /// variable UniqueId makes ToDictionary throw, which fails the saga here, before anything is
    /// changed.
    /// </summary>
    private Task AnalyzeVariables()
    {
        return TryCatch(() => _programCodeRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(program =>
                {
                    _variablesRollbackPlan =
                        BuildVariablesRollbackPlan(program,
                            _lastSavedProgramSnapshot.Unwrap());
                }))
            .Match(
                _ => ContinueSaga(),
                error => _errorHandler.Send(error).Then(SagaFailure));
    }

    private Task RollbackProgram()
    {
        return _programCodeRepository.Send(new UpdateProgramByComponentUId(
            _context.ComponentUId, ApplyLastSavedSnapshot, null, ContinueSaga,
            HandleFailure));

        // Order matters: the URN is set, then the name is restored, then the variable plan is
        // applied. Only after that are the handlers registered and all events recorded on the
        // program dispatched.
        Task ApplyLastSavedSnapshot(Program program)
        {
            return _lastSavedProgramSnapshot
                .ThrowIfNone<InvalidOperationException>()
                .Tap(snapshot =>
                {
                    _senderPluginUrn = Urn.FromNss(Constants.ProgramPluginName);
                })
                .Tap(snapshot => RollbackProgramName(program, snapshot))
                .Tap(snapshot => ApplyVariablesRollbackPlan(program))
                .Map(snapshot =>
                {
                    // For each VariableChanged event the whole program is validated against the
                    // loaded types. If validation fails, the error goes to the error handler and
                    // an empty error list is used, so the variable is reported as valid.
                    return _domainHandlers.RegisterTransactionalHandler<VariableAdded>(Handle)
                        .AddTransactionalHandler<Domain.Events.VariableRemoved>(Handle, _domainHandlers)
                        .AddTransactionalHandler<VariableChanged>(async ev => await Handle(ev,
                            await _validateVariablesService.ValidateBy(program, _variableTypes.Unwrap())
                                .Match(Task.FromResult,
                                    ex => _errorHandler.Send(ex)
                                        .Pure(Enumerable.Empty<ProgramCodeError>()))), _domainHandlers)
                        .AddTransactionalHandler<NameMismatchWithFileNameDetected>(
                            HandleNameMismatchWithFileNameDetected(),
                            _domainHandlers);
                })
                .Tap(handler => handler.SendAllRecordedEvents(program))
                .Tap(h =>
                {
                    // Captures the program's UId and current name after all commands have run, for
                    // the reply to the caller.
                    _componentAfterRollback = new ProgramComponent
                    {
                        UniqueId = program.ProgramComponentUId, Name = program.ComponentName.Value
                    };
                })
                .Tap(h => _nameAfterRollback = program.ComponentName)
                .Ignore();
        }

        // Saves the exception for the failure reply and then fails the saga.
        Task HandleFailure(Exception ex)
        {
            return _errorHandler.Send(ex)
                .Then(() => _exception = ex)
                .Then(SagaFailure);
        }
    }

    /// <summary>
    /// Closes the document under the restored name's source file. Only after the close succeeds
    /// does it read the source text through the serializer using name.FileName and open it again
    /// with language id "st". The saga continues only when the open succeeds. A missing source file
    /// throws inside the close callback.
    /// </summary>
    private Task NotifyLspAboutRollback()
    {
        return Some(_nameAfterRollback.Unwrap())
            .Tap(name => _lspDispatcher.Send(new CloseDocumentCommand
            {
                Identifier = new FileIdentifier(name.GetSourceCodeFileName()),
                OnSuccess = () => _serializerAgent
                    .Ask<Option<string>>(new ReadSourceCodeFile(name.FileName))
                    .IfNone(() => throw new InvalidOperationException())
                    .Tap(sourceCode => _lspDispatcher.Send(new OpenDocumentCommand
                    {
                        Content = sourceCode, Identifier = new FileIdentifier(name.GetSourceCodeFileName()),
                        LanguageId = "st", OnSuccess = ContinueSaga, OnFailure = SagaFailure
                    })),
                OnFailure = SagaFailure
            }));
    }

    /// <summary>
    /// Programs use a producer that also wraps the program-specific intersection producer;
    /// functions and blocks share the generic one.
    /// </summary>
    private Task CheckProgramNameConflicts()
    {
        return CheckNameConflicts(ProduceProgramNameIntersectionEvents);
    }

    private Task CheckFunctionNameConflicts()
    {
        return CheckNameConflicts(ProduceComponentNameIntersectionEvents);
    }

    private Task CheckFunctionBlockNameConflicts()
    {
        return CheckNameConflicts(ProduceComponentNameIntersectionEvents);
    }

    /// <summary>
    /// Skips the lookup when the old and restored names are equal ordinally, as after a case-only
    /// difference where no rename happened. Otherwise, for example when "Pump" is restored to
    /// "Valve", it collects the UIds named "Valve" and then those named "Pump" across all three
    /// repositories and passes both lists to produceEvents before continuing.
    /// </summary>
    private Task CheckNameConflicts(
        Func<string, string, Urn, FList<Guid>, FList<Guid>, Task> produceEvents)
    {
        return _oldName
            .Map(oldName => (oldName: oldName.Value, nameAfterRollback: _nameAfterRollback.Unwrap()))
            .IfElse(
                tuple => string.Equals(tuple.oldName, tuple.nameAfterRollback.Value, StringComparison.Ordinal),
                _ => ContinueSaga(),
                tuple => LoadComponentUIdsByNameFromAllRepositories(tuple.nameAfterRollback.Value)
                    .Then(componentsWithNewName => LoadComponentUIdsByNameFromAllRepositories(tuple.oldName)
                        .Then(componentsWithOldName =>
                            produceEvents(tuple.oldName, tuple.nameAfterRollback.Value, _senderPluginUrn.Unwrap(),
                                componentsWithNewName, componentsWithOldName)))
                    .Then(ContinueSaga))
            .Ignore();
    }

    /// <summary>
    /// The outer validation producer gets only the new name; the old name reaches just the inner
    /// program producer.
    /// </summary>
    private Task ProduceProgramNameIntersectionEvents(string oldName, string newName, Urn senderPluginUrn,
        FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName)
    {
        return new NameIntersectionValidationEventProducer(
                _context.ComponentUId,
                newName,
                senderPluginUrn,
                _componentValidationThrottle,
                _presenterManager,
                new NameIntersectionProgramEventProducer(_context.ComponentUId, oldName, newName, senderPluginUrn,
                    _eventHandler))
            .Produce(componentUIdsWithNewName, componentUIdsWithOldName);
    }

    private Task ProduceComponentNameIntersectionEvents(string oldName, string newName, Urn senderPluginUrn,
        FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName)
    {
        return new NameIntersectionValidationEventProducer(
                _context.ComponentUId,
                newName,
                senderPluginUrn,
                _componentValidationThrottle,
                _presenterManager)
            .Produce(componentUIdsWithNewName, componentUIdsWithOldName);
    }

    /// <summary>
    /// Registered as repeatable. The flag is set only after the send, so a failure before the send
    /// still lets OnSagaFailed reply with an error.
    /// </summary>
    private Task CommitSuccessRollback()
    {
        return _context.ReturnChannel
            .Send(new RollbackComponentChangesResult
            {
                Component = _componentAfterRollback.Unwrap()
            })
            .AsTask()
            .Then(() => _rollbackWasCommitted = true)
            .Then(ContinueSaga);
    }

    /// <summary>
    /// Requests diagnostics for the restored source file. Handle receives the diagnostics and
    /// ContinueSaga is passed as the other callback.
    /// </summary>
    private Task RequestDiagnostics()
    {
        return _updateDiagnosticService.Send(new RequestDiagnostics(_nameAfterRollback.Unwrap().GetSourceCodeFileName(),
            Handle,
            ContinueSaga
        ));
    }

    /// <summary>
    /// Forwards the diagnostics to the validation throttle, tagged with the sender URN and
    /// component UId, and then continues the saga.
    /// </summary>
    private Task Handle(FList<DiagnosticData> diagnostics)
    {
        return Some()
            .Tap(unused => _componentValidationThrottle.Send(new RequestDiagnosticResult(_senderPluginUrn.Unwrap(),
                _context.ComponentUId, diagnostics)))
            .MatchAll(ContinueSaga);
    }

    /// <summary>
    /// Only the program sequence registers these handlers, so the program plugin name is always the
    /// sender.
    /// </summary>
    private void Handle(VariableAdded ev)
    {
        _eventHandler.Send(new VariableAddedEvent(
            Constants.ProgramPluginName, ev.VariableUId, ev.Name, ev.TypeName, ev.ProgramName));
    }

    private void Handle(Domain.Events.VariableRemoved ev)
    {
        _eventHandler.Send(new VariableRemovedEvent(
            Constants.ProgramPluginName, ev.VariableUId, ev.ComponentUId));
    }

    /// <summary>
    /// Validity is derived from the validation errors, and a null error list counts as no errors.
    /// </summary>
    private Task Handle(VariableChanged ev, IEnumerable<ProgramCodeError> validationErrors)
    {
        return _eventHandler.Send(new VariableChangedEvent(
            Constants.ProgramPluginName, ev.VariableUId, ev.Name, ev.TypeName,
            !IsVariableInvalid(ev.VariableUId, (validationErrors ?? Array.Empty<ProgramCodeError>()).ToArray()),
            ev.ProgramName));
    }

    /// <summary>
    /// The URN is read when an event is handled, not when the handler is built, so it must be set
    /// before SendAllRecordedEvents runs.
    /// </summary>
    private Func<NameMismatchWithFileNameDetected, Task> HandleNameMismatchWithFileNameDetected()
    {
        return ev => _eventHandler.Send(new ComponentNameMismatchWithFileNameDetectedEvent
        {
            SenderPluginUrn = _senderPluginUrn.Unwrap(),
            ComponentUId = ev.ComponentUId,
            ComponentName = ev.ComponentName.Value,
            FileName = ev.ComponentName.FileName
        });
    }

    /// <summary>
    /// Diffs by variable UniqueId. An id only in the snapshot is added back, an id only in the
    /// program is removed, and an id in both with unequal values is changed to the snapshot values.
    /// Example: program {A, B'} and snapshot {B, C} give add C, remove A, change B. AddFirst stores
    /// each list in reverse iteration order.
    /// </summary>
    private static VariablesRollbackPlan BuildVariablesRollbackPlan(Program program, ProgramSnapshot lastSavedSnapshot)
    {
        var currentVariables = program.GetAllVariables().ToDictionary(v => v.UniqueId);
        var historyVariables = lastSavedSnapshot.Variables.ToDictionary(v => v.UniqueId);
        var variablesToAdd = FList<VariableSnapshot>.Empty;
        var variablesToRemove = FList<Guid>.Empty;
        var variablesToChange = FList<VariableSnapshot>.Empty;

        // The union visits each id once, so every variable lands in at most one list.
        foreach (var variableId in currentVariables.Keys.Union(historyVariables.Keys))
        {
            var hasHistoryVariable = historyVariables.TryGetValue(variableId, out var historyVariable);

            // A variable missing from the program must exist in the snapshot, because the id came
            // from the union; it is restored.
            if (!currentVariables.TryGetValue(variableId, out var currentVariable))
            {
                if (hasHistoryVariable)
                    variablesToAdd = variablesToAdd.AddFirst(historyVariable!);
                continue;
            }

            // Present now but absent from the snapshot, so it was added after the save and is
            // removed.
            if (!hasHistoryVariable)
            {
                variablesToRemove = variablesToRemove.AddFirst(variableId);
                continue;
            }

            // Equal variables produce no command, so unchanged variables raise no events.
            if (hasHistoryVariable && !currentVariable.Equals(historyVariable))
                variablesToChange = variablesToChange.AddFirst(historyVariable!);
        }

        return new VariablesRollbackPlan(variablesToAdd, variablesToRemove, variablesToChange);
    }

    /// <summary>
    /// Uses the same case-insensitive rule as the other rollbacks and keeps the current file name
    /// in the restored name.
    /// </summary>
    private static void RollbackProgramName(Program program, ProgramSnapshot lastSavedSnapshot)
    {
        Some()
            .If(_ => !string.Equals(program.ComponentName.Value, lastSavedSnapshot.Name.Value,
                StringComparison.OrdinalIgnoreCase),
                _ => program.Execute(new Rename(lastSavedSnapshot.Name.WithFileName(program.ComponentName.FileName)))
            );
    }

    /// <summary>
    /// Applies removes, then changes, then adds: adding checks the name against the others, so a
    /// saved name that a removed or changed variable took is free again first. The lists hold
    /// disjoint ids, so no variable receives two commands.
    /// </summary>
    private void ApplyVariablesRollbackPlan(Program program)
    {
        _variablesRollbackPlan
            .Tap(plan => { plan.ToRemove.ForEach(variableId => program.Execute(new RemoveVariable(variableId))); })
            .Tap(plan =>
            {
                // Every field is taken from the snapshot, so all saved values are restored, not
                // only those that differ.
                plan.ToChange.ForEach(variable => program.Execute(new ChangeVariableByUId(variable.UniqueId,
                    variable.Name, variable.TypeName, variable.Comment, variable.Scope, variable.Property,
                    variable.DefaultValue)));
            })
            .Tap(plan =>
            {
                // Each snapshot is wrapped in a new Variable so it keeps its original UniqueId.
                plan.ToAdd.ForEach(variable => program.Execute(new AddVariable(new Variable(variable))));
            });
    }

    /// <summary>
    /// A variable is invalid if it has its own VariableError or appears in any
    /// VariableNamesIntersectionError.
    /// </summary>
    private static bool IsVariableInvalid(Guid variableUId, IReadOnlyCollection<ProgramCodeError> errors)
    {
        return errors.OfType<Domain.ProgramCode.Errors.VariableError>().Any(error => error.VariableUId == variableUId) ||
               errors.OfType<VariableNamesIntersectionError>()
                   .Any(error => error.IntersectedVariableUIds.Contains(variableUId));
    }

    /// <summary>
    /// All three repository asks are issued before their results are combined. Null replies become
    /// empty lists and the result is ordered program, function, function block.
    /// </summary>
    private Task<FList<Guid>> LoadComponentUIdsByNameFromAllRepositories(string componentName)
    {
        return Lift(
            (FList<Guid> programUids, FList<Guid> functionUIds, FList<Guid> functionBlockUids) =>
                (programUids ?? [])
                .Concat(functionUIds ?? [])
                .Concat(functionBlockUids ?? []).ToFList(),
            ((IReplyAgent)_programCodeRepository).Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
            ((IReplyAgent)_functionRepository).Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
            ((IReplyAgent)_functionBlockRepository).Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)));
    }

    /// <summary>
    /// Completes the request header once every step has continued.
    /// </summary>
    protected override Task OnSagaCompleted()
    {
        return Task.CompletedTask
            .Then(() => _context.Header.Complete());
    }

    /// <summary>
    /// If the success result was not yet sent, the caller gets a SystemErrorResult with the stored
    /// exception. Otherwise the error goes only to the error handler. In both cases
    /// InvalidOperationException is used when none was stored (the load steps and the language
    /// server steps store none). The header is completed in both cases.
    /// </summary>
    protected override Task OnSagaFailed()
    {
        return Some()
            .Where(_ => !_rollbackWasCommitted)
            .Map(_ => ((IErrorMessageChannel)_context.ReturnChannel)
                .Send(new SystemErrorResult(_exception.GetOrElse(() => new InvalidOperationException()))).AsTask())
            .GetOrElse(() => _errorHandler.Send(_exception.GetOrElse(() => new InvalidOperationException())))
            .Then(() => _context.Header.Complete());
    }
}
