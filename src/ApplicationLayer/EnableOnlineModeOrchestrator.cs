/*
 * Runs a saga that switches the editor into live monitoring. It gathers component ids from three
 * repositories, starts a channel of live variable values, loads each component's source text,
 * recomputes the breakpoints against that text, and then pushes the results to the open editors.
 * Steps run in the order the constructor registers them, and each advances only when it calls
 * ContinueSaga. Steps hand state to each other through the private fields, so later steps rely on
 * earlier ones having filled them. Every failure path stores its exception in _failedReason, which
 * the terminal hooks send back on the context's return channel.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using EditorModule.Messages.Events.OnlineMode;
using EditorModule.Messages.OnlineMode;
using EditorModule.Messages.CommandResults.OnlineMode;
using FunctionalProgramming;
using Ninject;
using UniformResourceName;

using DebugModeAggregateMessages = StEditor.Application.Messages.DebugModeRepository;
using ProgramCodeRepositoryMessages = StEditor.Application.Messages.ProgramCodeRepository;
using PresenterManagerMessages = StEditor.Application.Messages.PresenterManager;
using StEditorPresenterMessages = StEditor.Application.Messages.StEditorPresenter;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using System.Threading.Channels;
using StEditor.Application.Domain;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.BoundaryObjects;
using Breakpoint = StEditor.Application.Domain.DebugMode.Breakpoint;
using DomainProgram = StEditor.Application.Domain.ProgramCode.Program;
using Function = StEditor.Application.Domain.Function.Function;
using FunctionBlock = StEditor.Application.Domain.FunctionBlock.FunctionBlock;
using static FunctionalProgramming.Prelude;
using static FunctionalProgramming.ClassPrelude;
using static System.IO.Path;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Holds the state of one run: the Option fields start empty and are filled step by step, and
/// _context supplies the input and the return channel.
/// </summary>
internal sealed class EnableOnlineModeOrchestrator : Orchestrator
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IReplyAgent _presenterManager;
    private readonly IRepositoryAgent<DomainProgram> _programCodeRepository;
    private readonly IRepositoryAgent<Function> _functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
    private readonly IRepositoryAgent<Domain.DebugMode.DebugMode> _debugModeRepository;
    private readonly IEventHandler _eventHandler;
    private readonly IOnlineVariableAdapter _onlineVariableAdapter;
    private readonly IReplyAgent<ISerializerMessage> _serializer;
    private readonly IActualizeBreakpointService _actualizeBreakpointService;
    private readonly EnableOnlineModeContext _context;
    
    /// <summary>
    /// Full source text per component UId, written by ReadSourceCode and passed to the breakpoint
    /// service when breakpoints are relocated.
    /// </summary>
    private readonly Dictionary<Guid, string> _sourcesCode = new();
    /// <summary>
    /// The same text split into lines, indexed from zero by range line numbers in From; every line
    /// except the first and last keeps a trailing newline.
    /// </summary>
    private readonly Dictionary<Guid, string[]> _sourceCodeLines = new ();
    /// <summary>
    /// Set in ActualizeBreakpoints and unwrapped later by UpdatePossibleLocationsOnEditors, which
    /// therefore must run after it.
    /// </summary>
    private Option<FList<BreakpointLocation>> _possibleBreakpointLocations;
    /// <summary>
    /// Ordered as programs, then function blocks, then functions, and returned as ComponentUIds on
    /// completion.
    /// </summary>
    private Option<FList<Guid>> _componentUIds;
    private Option<Channel<OnlineVariable>> _variableChannel;
    /// <summary>
    /// Cancelled by the compensation step or when a later step fails the saga, and disposed on
    /// success.
    /// </summary>
    private Option<CancellationTokenSource> _cancellationTokenSource;
    /// <summary>
    /// Breakpoints that survived relocation, all switched to debug state; read by the editor update
    /// and by the completion result.
    /// </summary>
    private Option<FList<Breakpoint>> _actualBreakpoints;
    /// <summary>
    /// Set by every failure handler before it fails or compensates the saga, so the Unwrap calls in
    /// the error hooks find a value.
    /// </summary>
    private Option<Exception> _failedReason;

    public EnableOnlineModeOrchestrator(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent, 
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager, 
        IRepositoryAgent<DomainProgram> programCodeRepository,
        IEventHandler eventHandler,
        IOnlineVariableAdapter onlineVariableAdapter,
        IReplyAgent<ISerializerMessage> serializer,
        IRepositoryAgent<Domain.DebugMode.DebugMode> debugModeRepository,
        IRepositoryAgent<Function> functionRepository,
        IRepositoryAgent<FunctionBlock> functionBlockRepository,
        IActualizeBreakpointService actualizeBreakpointService,
        EnableOnlineModeContext context)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _presenterManager = presenterManager;
        _programCodeRepository = programCodeRepository;
        _eventHandler = eventHandler;
        _onlineVariableAdapter = onlineVariableAdapter;
        _serializer = serializer;
        _debugModeRepository = debugModeRepository;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _actualizeBreakpointService = actualizeBreakpointService;
        _context = context;
        
        // Registration order is execution order. Only StartOnlineVariableReader has an undo step.
        // ActualizeBreakpoints is the pivot, so a failure there compensates, while the repeatable
        // steps after it fail the saga without rolling back.
        AddReadOnlyStep("LoadAllComponentUIds", LoadAllComponentUIds);
        AddCompensableStep("StartOnlineVariableReader", StartOnlineVariableReader, StopOnlineVariableReader); 
        AddReadOnlyStep("ReadSourceCode", ReadSourceCode); 
        AddPivotingStep("ActualizeBreakpoints", ActualizeBreakpoints);
        AddRepeatableStep("EnableOnlineModeOnPresenters", EnableOnlineModeOnPresenters);
        AddRepeatableStep("UpdateBreakpointsInEditors", UpdateBreakpointsInEditors);
        AddRepeatableStep("UpdatePossibleLocationsOnEditors", UpdatePossibleLocationsOnEditors);
    }

    /// <summary>
    /// Lift applies the combiner once all three answers are present. For example, programs [P1],
    /// function blocks [B1, B2] and functions [F1] give [P1, B1, B2, F1]. Any exception in the
    /// chain reaches HandleFailure, which fails the saga.
    /// </summary>
    private Task LoadAllComponentUIds() 
        => TryCatch(() 
                => Lift((programUIds, functionBlockUIds, functionUIds) 
                            => _componentUIds = programUIds
                                .Concat(functionBlockUIds)
                                .Concat(functionUIds),
                        _programCodeRepository.Ask<FList<Guid>>(new Messages.LoadAllComponentUIds())
                            .AsOption().Unwrap(),
                        _functionBlockRepository.Ask<FList<Guid>>(new Messages.LoadAllComponentUIds())
                            .AsOption().Unwrap(),
                        _functionRepository.Ask<FList<Guid>>(new Messages.LoadAllComponentUIds())
                            .AsOption().Unwrap())
                    .Then(ContinueSaga))
        .MatchError(HandleFailure);
    
    /// <summary>
    /// Creates a new token source and a channel restricted to one reader and one writer, and passes
    /// both to the adapter. It stores both so that StopOnlineVariableReader can cancel the token
    /// and OnSagaCompleted can return the channel.
    /// </summary>
    private Task StartOnlineVariableReader() =>
        Some((cancellationTokenSource: new CancellationTokenSource(), 
                channel : Channel.CreateUnbounded<OnlineVariable>(new UnboundedChannelOptions {
                    SingleReader = true,
                    SingleWriter = true
                })))
            .Tap(tuple => _onlineVariableAdapter.StartReadVariables(tuple.channel, 100, tuple.cancellationTokenSource.Token))
            .Tap(tuple => _variableChannel = tuple.channel)
            .Tap(tuple => _cancellationTokenSource = tuple.cancellationTokenSource)
            .Tap(_ => ContinueSaga());

    /// <summary>
    /// codeSplitter splits on "\r\n" or "\n" and adds Environment.NewLine back to every line except
    /// the first and last, so "a\nb\nc\nd" becomes ["a", "b"+NL, "c"+NL, "d"]. Only the first entry
    /// for each component is read. The text comes from the open presenter when there is one.
    /// Otherwise the serializer reads the same directory and file name without its extension. A
    /// file name without a directory throws, and a missing text throws InvalidOperationException;
    /// either failure compensates, which stops the variable reader.
    /// </summary>
    private Task ReadSourceCode()
        => TryCatch(() => Some<Func<string, string[]>>(
                sourceCode => Some(sourceCode.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
                    .Map(lines => lines.Select((line, index) => index < lines.Length - 1 && index > 0 ? line + Environment.NewLine : line).ToArray())
                    .Unwrap())
            .Tap(codeSplitter => _context.PossibleBreakpoints
                .Select(possible => (possible.ComponentUId, possible.FileName))
                .DistinctBy(tuple => tuple.ComponentUId)
                .ForEach(tuple => _presenterManager
                    .Ask<IReplyAgent>(new PresenterManagerMessages.GetPresenterByComponentUId(tuple.ComponentUId))
                    .AsOption()
                    .Match(presenter => presenter
                            .Ask<string>(new StEditorPresenterMessages.GetSourceCode())
                            .AsOption()
                        , () => _serializer
                            .Ask<Option<string>>(new ReadSourceCodeFile(Path.Combine(GetDirectoryName(tuple.FileName) ?? throw new InvalidOperationException(), GetFileNameWithoutExtension(tuple.FileName)))))
                    .Then(sourceCodeOption => sourceCodeOption.ThrowIfNone<InvalidOperationException>()
                        .Tap(sourceCode => _sourcesCode[tuple.ComponentUId] = sourceCode)
                        .Tap(sourceCode => _sourceCodeLines[tuple.ComponentUId] = codeSplitter(sourceCode)))))
            .Then(ContinueSaga))
        .MatchError(HandleFailureOnCompensationHandlers);

    /// <summary>
    /// Possible locations are built first, and From needs the lines that ReadSourceCode stored.
    /// Each existing breakpoint is relocated against its component's current text. Breakpoints that
    /// cannot be relocated are dropped; the others are enabled for debugging and fitted to that
    /// component's possible locations. A breakpoint whose component is missing from _sourcesCode
    /// makes the indexer throw KeyNotFoundException. On failure the reason is stored and
    /// compensation stops the variable reader.
    /// </summary>
    private Task ActualizeBreakpoints()
        => (_possibleBreakpointLocations = From(_context.PossibleBreakpoints))
            .Tap(possibleBreakpointLocations =>
                _debugModeRepository
                    .Send(new DebugModeAggregateMessages.UpdateDebugMode(
                        debugMode
                         => debugMode.AsTask()
                             .Then(debug => 
                                 (_actualBreakpoints 
                                     = debug.CreateSnapshot().Breakpoints
                                     .Aggregate(FList<Breakpoint>.Empty,
                                         (acc, current) => _actualizeBreakpointService
                                             .ActualizeLocation(current, _sourcesCode[current.Location.ComponentUId])
                                             .Match(
                                                 point => acc.AddLast(
                                                     _actualizeBreakpointService.ActualizeBy(
                                                         point.EnableDebug(),
                                                         possibleBreakpointLocations.Where(l => l.ComponentUId == point.Location.ComponentUId))),
                                                 () => acc)))
                                     .Tap(breakpoints => debug.Execute(new UpdateBreakpoints(breakpoints)))
                                     .Tap(_ => debug.Execute(new UpdatePossibleBreakpointLocations(
                                         possibleBreakpointLocations
                                     )))), ContinueSaga, HandleFailureOnCompensationHandlers)))
            .Ignore();
    
    /// <summary>
    /// Does not advance the saga itself. The presenter manager receives LoadComponentCode as a
    /// callback, and that callback either continues or fails the saga.
    /// </summary>
    private Task EnableOnlineModeOnPresenters() 
        => _presenterManager.Send(
            new PresenterManagerMessages.EnableOnlineMode(
                LoadComponentCode,
                _context.SessionId
        ));

    /// <summary>
    /// Each component that has breakpoints and an open presenter receives only its own breakpoints,
    /// translated to BreakpointData, and components without a presenter are skipped. An unset
    /// _actualBreakpoints throws, which fails the saga without compensating.
    /// </summary>
    private Task UpdateBreakpointsInEditors()
        => TryCatch(() => _actualBreakpoints.ThrowIfNone<InvalidOperationException>()
                .Tap(breakpoints => breakpoints
                    .Select(breakpoint => breakpoint.Location.ComponentUId)
                    .Distinct()
                    .ForEach(componentUId 
                        => _presenterManager.Ask<IAgent>(new PresenterManagerMessages.GetPresenterByComponentUId(componentUId))
                            .AsOption()
                            .Tap(editor => editor.Send(new StEditorPresenterMessages.SetBreakpoints(breakpoints
                                .Aggregate(
                                    FList<BreakpointData>.Empty, 
                                    (acc, current) => current.Location.ComponentUId == componentUId
                                        ? acc.AddLast(Translator.To(current))
                                        : acc))))))
                .Then(ContinueSaga))
            .MatchError(HandleFailureOnUpdatingEditors);

    /// <summary>
    /// Line numbers and offsets are sent as two sequences in the same order, one pair per location.
    /// A component listed in several entries receives the same message once per entry.
    /// </summary>
    private Task UpdatePossibleLocationsOnEditors() =>
        _context.PossibleBreakpoints.ForEach(possiblePoint =>
             _presenterManager.Ask<IAgent>(new PresenterManagerMessages.GetPresenterByComponentUId(possiblePoint.ComponentUId))
                .AsOption()
                .Tap(editor => 
                    _possibleBreakpointLocations.Unwrap()
                        .Where(location => location.ComponentUId == possiblePoint.ComponentUId)
                        .AsTask()
                        .Then(locations 
                            => editor.Send(new StEditorPresenterMessages.UpdatePossibleBreakpointLocations(
                                locations.Select(location => location.LineNumber),
                                locations.Select(location => location.Offset)))) 
                ))
            .Then(ContinueSaga);
    
    /// <summary>
    /// Undoes StartOnlineVariableReader by cancelling the token given to the adapter, disposing the
    /// source through Using, and continuing the compensation. A missing source or an exception
    /// leads to CriticalCompensationFailure.
    /// </summary>
    private Task StopOnlineVariableReader() 
        => TryCatch(() => _cancellationTokenSource.ThrowIfNone<InvalidOperationException>()
                .Tap(cancellation => cancellation.Using(cts => cts
                    .AsTask()
                    .Then(cts.Cancel)
                    .Then(CompensateSaga))))
            .MatchError(HandleCompensationFailure);
    
    /// <summary>
    /// The result keeps only breakpoints whose state is EnabledDebug with CurrentState
    /// EnabledBreakpoint. The token source is disposed without being cancelled, so the channel
    /// stays with the caller.
    /// </summary>
    protected override Task OnSagaCompleted()
        => _context.ReturnChannel
            .Send(new EnableOnlineModeResult
            {
                ComponentUIds = ImmutableCollectionsMarshal.AsImmutableArray(_componentUIds.Unwrap().AsEnumerable().ToArray()),
                VariableChannel = _variableChannel.Unwrap(),
                Breakpoints = _actualBreakpoints.Unwrap().Aggregate(
                    ImmutableArray<EditorModule.Messages.OnlineMode.Breakpoint>.Empty,
                    (acc, current) => current.State is EnabledDebug { CurrentState: EnabledBreakpoint } ? acc.Add( Translator.From(current)) : acc)
            }).AsTask()
            .Then(() => _cancellationTokenSource.Tap(c => c.Dispose()))
            .Then(() => _context.Header.Complete());

    /// <summary>
    /// Sends _failedReason as a SystemErrorResult through the return channel cast to
    /// IErrorMessageChannel, cancels a started variable reader, which no compensation stops once a
    /// later step fails, then completes the header; the two compensation hooks below send and
    /// complete the same way.
    /// </summary>
    protected override Task OnSagaFailed()
        => ((IErrorMessageChannel)_context.ReturnChannel)
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _cancellationTokenSource.Tap(c => { c.Cancel(); c.Dispose(); }))
            .Then(() => _context.Header.Complete());

    protected override Task OnCompensationCompleted()
        => ((IErrorMessageChannel)_context.ReturnChannel)
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _context.Header.Complete());

    protected override Task OnCompensationFailed(string stepName)
        => ((IErrorMessageChannel)_context.ReturnChannel)
            .Send(new SystemErrorResult(_failedReason.Unwrap()))
            .AsTask()
            .Then(() => _context.Header.Complete());

    private FList<BreakpointLocation> From(ImmutableArray<PossibleBreakpoint> possibleBreakpoints)
    {
        return possibleBreakpoints
            .SelectMany(possible => possible.Ranges
                .SelectMany(range => Enumerable.Range((int)range.Start.Line, (int)(range.End.Line - range.Start.Line) + 1)
                    .Select(lineNumber => (possible.ComponentUId, lineNumber, line: _sourceCodeLines[possible.ComponentUId][lineNumber]))
                    .Select(tuple => tuple.line.FirstOrDefault(c => !char.IsWhiteSpace(c)).AsOption()
                        .Map(character => new BreakpointLocation(possible.ComponentUId, tuple.lineNumber, character is '\0' ? 0 : tuple.line.IndexOf(character)))
                        .Unwrap()))).ToFList();
    }

    /// <summary>
    /// Fails the saga forward, with no compensation, after storing the reason for the terminal
    /// hooks.
    /// </summary>
    private Task HandleFailure(Exception ex)
    {
        _failedReason = ex;
        return _errorHandler.Send(ex)
                .Then(SagaFailure);
    }

    /// <summary>
    /// ReadSourceCode and the pivot step use this handler, so their failure rolls back through
    /// CompensateSaga instead of failing forward.
    /// </summary>
    private Task HandleFailureOnCompensationHandlers(Exception ex)
        => (_failedReason = ex)
            .Tap(e => _errorHandler.Send(e))
            .Then(CompensateSaga);
    
    private Task HandleFailureOnLoading(Exception ex)
        => (_failedReason = ex)
            .Tap(e => _errorHandler.Send(e))
            .Then(SagaFailure);

    private Task HandleFailureOnUpdatingEditors(Exception ex)
        => (_failedReason = ex)
            .Tap(e => _errorHandler.Send(e))
            .Then(SagaFailure);

    /// <summary>
    /// A failure while compensating is final and is escalated to CriticalCompensationFailure.
    /// </summary>
    private Task HandleCompensationFailure(Exception ex)
        => (_failedReason = ex)
            .Tap(e => _errorHandler.Send(e))
            .Then(CriticalCompensationFailure);

    /// <summary>
    /// The presenter manager calls this with the ids of the opened programs. It starts monitoring
    /// for each id and then continues the saga; an empty array continues at once, and an exception
    /// fails the saga.
    /// </summary>
    private Task LoadComponentCode(ImmutableArray<Guid> openedProgramUIds) =>
        TryCatch(() => openedProgramUIds.ForEach(StartProgramMonitoring))
            .Match(_ => ContinueSaga(), HandleFailureOnLoading);

    /// <summary>
    /// Throws InvalidOperationException when the repository returns no program. Otherwise it raises
    /// the started event with the file name's extension changed to "st" and the program plugin's
    /// URN as the sender.
    /// </summary>
    private Task StartProgramMonitoring(Guid componentUId) =>
        _programCodeRepository.Ask<DomainProgram>(new LoadComponentByComponentUId(componentUId))
            .AsOption().IfNone(() => throw new InvalidOperationException())
            .Tap(programCode => _eventHandler.Send(new ProgramMonitoringStartedEvent
            {
                ProgramComponentUId = componentUId,
                FileName = ChangeExtension(programCode.ComponentName.FileName, Constants.SourceCodeExtension),
                SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName)
            }));
}
