/*
 * Runs one verification of a program, function or function block as a fixed sequence of steps:
 * load the component by its id, gather every component with the same name from all three
 * repositories and report clashes, send a success reply to the caller, then ask for diagnostics
 * and forward them if any are errors. The load step fills in the component name and sender plugin
 * URN, and every later step unwraps them, so it must come first. A failed load records the
 * exception and fails the saga. The failure handler replies with an error only if no success reply
 * has gone out; otherwise it hands the exception to the error handler.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain;
using UniformResourceName;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using static StEditor.Application.Constants;
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;

internal sealed class VerifyComponentOrchestrator : Orchestrator
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent _componentValidationThrottle;
    private readonly IRepositoryAgent<Program> _programCodeRepository;
    private readonly IRepositoryAgent<Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    private readonly IAgent _updateDiagnosticService;
    private readonly IReplyAgent _presenterManager;
    /// <summary>
    /// Holds the component id, the return channel for the caller's reply and the header that is
    /// completed when the saga ends, whether it succeeds or fails.
    /// </summary>
    private readonly VerifyComponentContext _context;

    /// <summary>
    /// Set only after the success reply has been sent; OnSagaFailed reads it so that it never sends
    /// a second, contradicting reply on the same channel.
    /// </summary>
    private bool _verifyWasCommited;
    /// <summary>
    /// Empty until a load step succeeds; the later steps call Unwrap on this and on the URN, so
    /// they rely on the load step having run first.
    /// </summary>
    private Option<Name> _componentName;
    private Option<Urn> _senderPluginUrn;

    /// <summary>
    /// Empty unless HandleFailure has recorded an exception; OnSagaFailed falls back to a new
    /// InvalidOperationException when it is empty.
    /// </summary>
    private Option<Exception> _failureReason;

    public VerifyComponentOrchestrator(IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        IRepositoryAgent<Program> programCodeRepository,
        IRepositoryAgent<Function> functionRepository,
        IRepositoryAgent<FunctionBlock> functionBlockRepository,
        IAgent updateDiagnosticService,
        [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
        VerifyComponentContext context)
        :
        base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _componentValidationThrottle = componentValidationThrottle;
        _programCodeRepository = programCodeRepository;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _updateDiagnosticService = updateDiagnosticService;
        _presenterManager = presenterManager;
        _context = context;
    }

    /// <summary>
    /// The three Configure methods differ only in their first step, which decides the repository
    /// queried and the plugin URN recorded; the other three steps are shared.
    /// </summary>
    internal void ConfigureForProgram()
    {
        AddReadOnlyStep(nameof(LoadProgram), LoadProgram);
        AddReadOnlyStep(nameof(CheckNameConflicts), CheckNameConflicts);
        // CommitSuccessVerify is the only step added as pivoting, and it is the step that sends
        // the success reply and sets the committed flag.
        AddPivotingStep(nameof(CommitSuccessVerify), CommitSuccessVerify);
        AddReadOnlyStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    internal void ConfigureForFunction()
    {
        AddReadOnlyStep(nameof(LoadFunction), LoadFunction);
        AddReadOnlyStep(nameof(CheckNameConflicts), CheckNameConflicts);
        AddPivotingStep(nameof(CommitSuccessVerify), CommitSuccessVerify);
        AddReadOnlyStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    internal void ConfigureForFunctionBlock()
    {
        AddReadOnlyStep(nameof(LoadFunctionBlock), LoadFunctionBlock);
        AddReadOnlyStep(nameof(CheckNameConflicts), CheckNameConflicts);
        AddPivotingStep(nameof(CommitSuccessVerify), CommitSuccessVerify);
        AddReadOnlyStep(nameof(RequestDiagnostics), RequestDiagnostics);
    }

    private async Task LoadProgram()
    {
        // A missing component becomes an InvalidOperationException inside TryCatch, so both an
        // absent component and a repository error reach HandleFailure and fail the saga; on
        // success the name and URN are stored for the following steps.
        await Prelude.TryCatch(() => _programCodeRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(program => _componentName = program.ComponentName)
                .Tap(_ => _senderPluginUrn = Urn.FromNss(ProgramPluginName)))
            .Match(_ => ContinueSaga(), HandleFailure);
    }

    private async Task LoadFunction()
    {
        await Prelude.TryCatch(() => _functionRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                    .AsOption()
                    .IfNone(() => throw new InvalidOperationException())
                    .Tap(function => _componentName = function.ComponentName)
                    .Tap(_ => _senderPluginUrn = Urn.FromNss(FunctionPluginName)))
            .Match(_ => ContinueSaga(), HandleFailure);
    }

    private async Task LoadFunctionBlock()
    {
        await Prelude.TryCatch(() => _functionBlockRepository.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(functionBlock => _componentName = functionBlock.ComponentName)
                .Tap(_ => _senderPluginUrn = Urn.FromNss(FunctionBlockPluginName)))
            .Match(_ => ContinueSaga(), HandleFailure);
    }

    /// <summary>
    /// MatchAll continues the saga whatever the combined lookup returns, so the name check itself
    /// never stops the verification.
    /// </summary>
    private async Task CheckNameConflicts() =>
        await LoadComponentUIdsByNameFromAllRepositories(_componentName.Unwrap().Value)
            .Tap(duplicateNameComponentUIds => AnalyzeDuplicateNames(duplicateNameComponentUIds))
            .MatchAll(ContinueSaga);

    /// <summary>
    /// The producer gets the component's own id, name and plugin URN together with every id found
    /// under that name; the second list is a new empty list.
    /// </summary>
    private async Task AnalyzeDuplicateNames(FList<Guid> duplicateNameComponentUIds) =>
        await new NameIntersectionValidationEventProducer(_context.ComponentUId, _componentName.Unwrap().Value, _senderPluginUrn.Unwrap(), _componentValidationThrottle, _presenterManager)
            .Produce(duplicateNameComponentUIds, FList.CreateRange<Guid>());

    /// <summary>
    /// The committed flag is set only after the send to the return channel has completed, and only
    /// then does the saga continue.
    /// </summary>
    private async Task CommitSuccessVerify() =>
        await Task.CompletedTask
            .Then(async () =>
            {
                await _context.ReturnChannel.Send(EditorModule.MessageSystem.SuccessfulResult.Instance);
            })
            .Then(() => _verifyWasCommited = true)
            .Then(ContinueSaga);

    /// <summary>
    /// The diagnostics are requested for the source file name derived from the component name, with
    /// Handle as the callback for the results and ContinueSaga as a second callback.
    /// </summary>
    private async Task RequestDiagnostics() =>
        await _updateDiagnosticService.Send(new RequestDiagnostics(_componentName.Unwrap().GetSourceCodeFileName(), Handle, ContinueSaga));

    /// <summary>
    /// Diagnostics are forwarded to the validation throttle only when at least one has error
    /// severity; an empty list or one with only warnings sends nothing. In both cases MatchAll
    /// continues the saga.
    /// </summary>
    private async Task Handle(FList<DiagnosticData> diagnostics) =>
        await Prelude.Some()
            .Where(_ => diagnostics.Any(d => d.EditorDiagnosticSeverity == Severity.Error))
            .Tap(_ => _componentValidationThrottle.Send(new RequestDiagnosticResult(_senderPluginUrn.Unwrap(), _context.ComponentUId, diagnostics)))
            .MatchAll(ContinueSaga);

    /// <summary>
    /// Stores the exception first so that OnSagaFailed can report it, then triggers the failure
    /// path.
    /// </summary>
    private async Task HandleFailure(Exception error) =>
        await Task.CompletedTask
            .Then(() => _failureReason = error)
            .Then(SagaFailure);

    /// <summary>
    /// Asks all three repositories for the ids stored under the same name and concatenates them in
    /// program, function, function block order, treating a null result as empty; for example [A],
    /// null and [B, C] give [A, B, C].
    /// </summary>
    private async Task<Option<FList<Guid>>> LoadComponentUIdsByNameFromAllRepositories(string componentName)
    {
        return await Prelude.Lift(
            (FList<Guid>? programUids, FList<Guid>? functionUIds, FList<Guid>? functionBlockUids)
                => (programUids ?? FList.CreateRange<Guid>())
                   .Concat(functionUIds ?? FList.CreateRange<Guid>())
                   .Concat(functionBlockUids ?? FList.CreateRange<Guid>())
                   .ToFList()
                   .AsOption(),
                _programCodeRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
                _functionRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
                _functionBlockRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName))
        );
    }

    /// <summary>
    /// A successful run only completes the header, because CommitSuccessVerify has already sent the
    /// success reply.
    /// </summary>
    protected override async Task OnSagaCompleted() => await Task.CompletedTask.Then(_context.Header.Complete);

    /// <summary>
    /// If the commit has not happened, no reply has been sent, so the failure goes back on the
    /// return channel as a SystemErrorResult. After the commit it goes to the error handler
    /// instead. The header is completed in both cases.
    /// </summary>
    protected override Task OnSagaFailed() =>
        Prelude.Some()
            .Where(_ => !_verifyWasCommited)
            .Map(async _ =>
            {
                // The return channel is cast to the error-message channel interface in order to
                // send the error result; the cast throws an InvalidCastException if the channel
                // does not implement it.
                await ((EditorModule.MessageSystem.IErrorMessageChannel)_context.ReturnChannel)
                    .Send(new EditorModule.MessageSystem.SystemErrorResult(_failureReason.GetOrElse(() => new InvalidOperationException())));
            })
            .GetOrElse(() => _errorHandler.Send(_failureReason.GetOrElse(() => new InvalidOperationException())))
            .Then(_context.Header.Complete);
}
