/*
 * Renames one component, chosen by the context's component UId, as a saga whose kind is picked by
 * calling a Configure method. The rename step runs inside a repository update callback and records
 * the old name, plugin URN and new source file path in fields. The later steps read those fields:
 * the conflict check, the success reply to the caller and the diagnostics request. Work goes to
 * agents through Send and Ask, and ContinueSaga or SagaFailure moves the saga on. The failure
 * handler looks at whether success was already sent, so a failure after that point sends no second
 * reply on the return channel.
 */
using System.IO;
using AgentModel.Contract;
using AgentModel;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using UniformResourceName;
using AgentModel.Implementations.Saga;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Messages;
using static FunctionalProgramming.Prelude;

namespace StEditor.Application.ApplicationLayer;

internal class SyncComponentNameOrchestrator : Orchestrator
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IReplyAgent _presenterManager;
    private readonly IRepositoryAgent<Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    private readonly IRepositoryAgent<Program> _programRepository;
    private readonly IDomainHandlers _domainHandlers;
    private readonly IEventHandler _eventHandler;
    private readonly IAgent _updateDiagnosticsService;
    private readonly IAgent _componentValidationThrottle;
    /// <summary>
    /// Set only by the rename steps' error callback; when it is empty, OnSagaFailed falls back to a
    /// new InvalidOperationException.
    /// </summary>
    private Option<Exception> _failureReason;
    /// <summary>
    /// This field, _urn and _newFullFilePath start empty and are filled inside the repository
    /// update callback; the later steps and Handle unwrap them, so the rename step must have run
    /// first.
    /// </summary>
    private Option<Name> _oldName;
    private Option<Urn> _urn;
    private Option<string> _newFullFilePath;
    
    private readonly SyncComponentNameContext _context;
    private readonly DomainEventHandler _domainEventHandler;
    /// <summary>
    /// Becomes true only after SuccessfulResult was sent on the return channel; OnSagaFailed reads
    /// it to choose between replying to the caller and reporting to the error handler.
    /// </summary>
    private bool _syncWasCommited;

    public SyncComponentNameOrchestrator(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IRepositoryAgent<Program> programRepository,
        IRepositoryAgent<Function> functionRepository, IRepositoryAgent<FunctionBlock> functionBlockRepository,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager, IDomainHandlers domainHandlers,
        IEventHandler eventHandler, [InjectAgent(InjectingAgentType.UpdateDiagnosticService)] IAgent updateDiagnosticsService,
        [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
        SyncComponentNameContext context) : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _programRepository = programRepository;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _presenterManager = presenterManager;
        _domainHandlers = domainHandlers;
        _eventHandler = eventHandler;
        _updateDiagnosticsService = updateDiagnosticsService;
        _componentValidationThrottle = componentValidationThrottle;
        _context = context;
    }

    /// <summary>
    /// The kind's rename step is registered first, then the shared conflict, success and
    /// diagnostics steps; the later steps read fields the rename step sets, so this order must be
    /// kept.
    /// </summary>
    internal void ConfigureForProgram()
    {
        AddPivotingStep(nameof(SyncProgramName), SyncProgramName);
        AddRepeatableStep(nameof(CheckNameConflicts), CheckProgramNameConflicts);
        AddRepeatableStep(nameof(CommitSuccessSync), CommitSuccessSync);
        AddRepeatableStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    /// <summary>
    /// Same order as for programs, but conflict events come from the shared producer without the
    /// program-specific one.
    /// </summary>
    internal void ConfigureForFunction()
    {
        AddPivotingStep(nameof(SyncFunctionName), SyncFunctionName);
        AddRepeatableStep(nameof(CheckNameConflicts), CheckFunctionNameConflicts);
        AddRepeatableStep(nameof(CommitSuccessSync), CommitSuccessSync);
        AddRepeatableStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    internal void ConfigureForFunctionBlock()
    {
        AddPivotingStep(nameof(SyncFunctionBlockName), SyncFunctionBlockName);
        AddRepeatableStep(nameof(CheckNameConflicts), CheckFunctionBlockNameConflicts);
        AddRepeatableStep(nameof(CommitSuccessSync), CommitSuccessSync);
        AddRepeatableStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    #region PivotingSteps

    /// <summary>
    /// The ProgramRenamed handler is registered before the update is sent, and its registration
    /// result goes into the update message with the callbacks. In the callback the current file
    /// name without extension, for example "Main" from "Main.st", is compared ignoring case with
    /// NewName to decide whether InvalidOperationException is thrown. Otherwise Rename gets the
    /// name built from NewName. Any exception is sent to the error handler, kept as _failureReason
    /// and ends the saga through SagaFailure.
    /// </summary>
    Task SyncProgramName() =>
        _domainHandlers.RegisterHandler<ProgramRenamed>(Handle).AsTask()
            .Then(handler => _programRepository.Send(new StEditor.Application.Messages.ProgramCodeRepository.UpdateProgramByComponentUId(_context.ComponentUId,
                program => Some(Path.GetFileNameWithoutExtension(program.ComponentName.FileName)).Tap(_ => _oldName = program.ComponentName).Tap(_ => _urn = Some(UniformResourceName.Urn.FromNss(Constants.ProgramPluginName)))
                    .If(fileName => !string.Equals(fileName, _context.NewName, StringComparison.OrdinalIgnoreCase), _ => throw new InvalidOperationException())
                    .Map(_ => program.ComponentName.WithName(_context.NewName)).Tap(newName => _newFullFilePath = newName.GetSourceCodeFileName())
                    .Tap(newName => program.Execute(new Rename(newName)))
                    .Ignore(),
                handler, ContinueSaga, ex =>
                    _errorHandler.Send(ex)
                        .Then(() => _failureReason = ex)
                        .Then(SagaFailure))));

    /// <summary>
    /// Mirrors the program step; here Rename receives a name rebuilt from the component name and
    /// NewName rather than the mapped value, and the URN is recorded before the old name.
    /// </summary>
    Task SyncFunctionName() =>
        _domainHandlers.RegisterHandler<FunctionRenamed>(Handle).AsTask()
            .Then(handler => _functionRepository.Send(new StEditor.Application.Messages.FunctionRepository.UpdateFunctionByComponentUId(_context.ComponentUId,
                function => Some(Path.GetFileNameWithoutExtension(function.ComponentName.FileName)).Tap(_ => _urn = Some(UniformResourceName.Urn.FromNss(Constants.FunctionPluginName)))
                    .Tap(_ => _oldName = function.ComponentName)
                    .If(fileName => !string.Equals(fileName, _context.NewName, StringComparison.OrdinalIgnoreCase), _ => throw new InvalidOperationException())
                    .Map(_ => function.ComponentName.WithName(_context.NewName))
                    .Tap(newName => _newFullFilePath = newName.GetSourceCodeFileName())
                    .Tap(_ => function.Execute(new Rename(function.ComponentName.WithName(_context.NewName))))
                    .Ignore(),
                handler, ContinueSaga, ex =>
                    _errorHandler.Send(ex)
                        .Then(() => _failureReason = ex)
                        .Then(SagaFailure))));

    /// <summary>
    /// Same flow for function blocks, with the FunctionBlockRenamed event and the function block
    /// repository.
    /// </summary>
    Task SyncFunctionBlockName() =>
        _domainHandlers.RegisterHandler<FunctionBlockRenamed>(Handle).AsTask()
            .Then(handler => _functionBlockRepository.Send(new StEditor.Application.Messages.FunctionBlockRepository.UpdateFunctionBlockByComponentUId(_context.ComponentUId,
                functionBlock => Some(Path.GetFileNameWithoutExtension(functionBlock.ComponentName.FileName)).Tap(_ => _urn = Some(UniformResourceName.Urn.FromNss(Constants.FunctionBlockPluginName)))
                    .Tap(_ => _oldName = functionBlock.ComponentName)
                    .If(fileName => !string.Equals(fileName, _context.NewName, StringComparison.OrdinalIgnoreCase), _ => throw new InvalidOperationException())
                    .Map(_ => functionBlock.ComponentName.WithName(_context.NewName))
                    .Tap(newName => _newFullFilePath = newName.GetSourceCodeFileName())
                    .Tap(_ => functionBlock.Execute(new Rename(functionBlock.ComponentName.WithName(_context.NewName))))
                    .Ignore(),
                handler, ContinueSaga, ex =>
                    _errorHandler.Send(ex)
                        .Then(() => _failureReason = ex)
                        .Then(SagaFailure))));

    #endregion

    #region RepeatableSteps

    /// <summary>
    /// Programs also hand the old name to a program-specific producer; functions and function
    /// blocks share a producer that ignores it.
    /// </summary>
    Task CheckProgramNameConflicts() => CheckNameConflicts(ProduceProgramNameIntersectionEvents);

    Task CheckFunctionNameConflicts() => CheckNameConflicts(ProduceComponentNameIntersectionEvents);

    Task CheckFunctionBlockNameConflicts() => CheckNameConflicts(ProduceComponentNameIntersectionEvents);

    /// <summary>
    /// The two lookups run one after the other, new name first. For example, renaming "A" to "B"
    /// when one function is already named "B" gives a one-element new-name list. The old-name list
    /// also holds the components still named "A". Both lists go to the producer before the saga
    /// continues.
    /// </summary>
    Task CheckNameConflicts(Func<string, string, Urn, FList<Guid>, FList<Guid>, Task> produceEvents) =>
        LoadComponentUIdsByNameFromAllRepositories(_context.NewName)
            .Then(componentsWithNewName => LoadComponentUIdsByNameFromAllRepositories(_oldName.Unwrap().Value)
                .Then(componentsWithOldName => produceEvents(_oldName.Unwrap().Value, _context.NewName, _urn.Unwrap(),
                    componentsWithNewName, componentsWithOldName)))
            .Then(ContinueSaga);

    /// <summary>
    /// The NameIntersectionProgramEventProducer passed as the last argument is the only part that
    /// receives the old name and the event handler.
    /// </summary>
    Task ProduceProgramNameIntersectionEvents(string oldName, string newName, Urn senderPluginUrn, FList<Guid> componentUIdsWithNewName,
        FList<Guid> componentUIdsWithOldName) =>
        new NameIntersectionValidationEventProducer(_context.ComponentUId, newName, senderPluginUrn, _componentValidationThrottle,
            _presenterManager, new NameIntersectionProgramEventProducer(_context.ComponentUId, oldName, newName, senderPluginUrn, _eventHandler))
        .Produce(componentUIdsWithNewName, componentUIdsWithOldName);

    /// <summary>
    /// The discarded first parameter keeps the signature that CheckNameConflicts expects.
    /// </summary>
    Task ProduceComponentNameIntersectionEvents(string _, string newName, Urn senderPluginUrn, FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName) =>
        new NameIntersectionValidationEventProducer(_context.ComponentUId, newName, senderPluginUrn, _componentValidationThrottle, _presenterManager)
            .Produce(componentUIdsWithNewName, componentUIdsWithOldName);

    /// <summary>
    /// The flag is set only after the send on the return channel has completed.
    /// </summary>
    Task CommitSuccessSync() =>
        Task.CompletedTask.Then(async () => { await _context.ReturnChannel.Send(SuccessfulResult.Instance); })
            .Then(() => _syncWasCommited = true)
            .Then(ContinueSaga);

    /// <summary>
    /// Requests diagnostics for the new source file path recorded by the rename step; Handle
    /// receives the diagnostic list.
    /// </summary>
    Task RequestDiagnostics() =>
        _updateDiagnosticsService.Send(new RequestDiagnostics(_newFullFilePath.Unwrap(), Handle, ContinueSaga));

    /// <summary>
    /// The diagnostics go first to the validation throttle, tagged with the plugin URN and
    /// component UId. They then go to the component's presenter only if the presenter manager
    /// returns one. MatchAll then calls ContinueSaga.
    /// </summary>
    Task Handle(FList<BoundaryObjects.DiagnosticData> diagnostics) =>
        Some().Tap(_ => _componentValidationThrottle.Send(new RequestDiagnosticResult(_urn.Unwrap(), _context.ComponentUId, diagnostics)))
            .Tap(_ => _presenterManager.Ask<IAgent>(new Messages.PresenterManager.GetPresenterByComponentUId(_context.ComponentUId)).AsOption()
                .Tap(presenter => presenter.Send(new UpdateDiagnostics(diagnostics)))
                .Ignore()
            ).MatchAll(ContinueSaga);

    /// <summary>
    /// Looks up the presenter for the renamed component and, if one is found, sends it the new name
    /// and its source file name; with no presenter nothing is sent.
    /// </summary>
    Task Handle(ProgramRenamed ev) =>
        Some(UniformResourceName.Urn.FromNss(Constants.ProgramPluginName))
            .Tap(_ => _presenterManager.Ask<IAgent>(new Messages.PresenterManager.GetPresenterByComponentUId(ev.ComponentUId)).AsOption()
                .Tap(presenter => presenter.Send(new UpdateName(ev.NewName.Value, ev.NewName.GetSourceCodeFileName())))
                .Ignore())
            .Ignore();

    /// <summary>
    /// Same presenter update as for renamed programs.
    /// </summary>
    Task Handle(FunctionRenamed ev) =>
        _presenterManager.Ask<IAgent>(new Messages.PresenterManager.GetPresenterByComponentUId(ev.ComponentUId)).AsOption()
            .Tap(presenter => presenter.Send(new UpdateName(ev.NewName.Value, ev.NewName.GetSourceCodeFileName())))
            .Ignore();

    Task Handle(FunctionBlockRenamed ev) =>
        _presenterManager.Ask<IAgent>(new Messages.PresenterManager.GetPresenterByComponentUId(ev.ComponentUId)).AsOption()
            .Tap(presenter => presenter.Send(new UpdateName(ev.NewName.Value, ev.NewName.GetSourceCodeFileName())))
            .Ignore();

    #endregion

    /// <summary>
    /// Completing the header is the only work on success, because the caller already got its result
    /// in CommitSuccessSync.
    /// </summary>
    protected override Task OnSagaCompleted() => Task.CompletedTask.Then(() => { _context.Header.Complete(); });

    /// <summary>
    /// If the sync was not committed, the caller receives a SystemErrorResult holding
    /// _failureReason or a fallback InvalidOperationException. If success was already sent, the
    /// same exception goes only to the error handler. In both cases the header is completed
    /// afterwards.
    /// </summary>
    protected override Task OnSagaFailed() =>
        Some()
            .Where(_ => !_syncWasCommited)
            .Map(async _ => { await _context.ReturnChannel.Send(new SystemErrorResult(_failureReason.GetOrElse(() => new InvalidOperationException()))); })
            .GetOrElse(() => _errorHandler.Send(_failureReason.GetOrElse(() => new InvalidOperationException())))
            .Then(() => _context.Header.Complete());

    /// <summary>
    /// All three requests are issued before their replies are combined. A null reply counts as
    /// empty, and the order is program, function, then function block. For example, [a], null and
    /// [b, c] give [a, b, c]; duplicates are kept.
    /// </summary>
    private Task<FList<Guid>> LoadComponentUIdsByNameFromAllRepositories(string componentName) =>
        Lift((FList<Guid> programUids, FList<Guid> functionUIds, FList<Guid> functionBlockUids) =>
                (programUids ?? FList.CreateRange<Guid>()).Concat(functionUIds ?? FList.CreateRange<Guid>())
                .Concat(functionBlockUids ?? FList.CreateRange<Guid>()).ToFList(),
            _programRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
            _functionRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
            _functionBlockRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)));
}
