/*
 * Opens a stored program, function or function block by its component UId and returns its file
 * name, source text and editor presenter. Each Show method loads the component, reads its source
 * file, takes a snapshot and has the matching Create method parse the source and send an
 * add-presenter command to the presenter manager. When the manager reports the presenter as added,
 * a callback restores breakpoints and, in online mode, the possible breakpoint lines and the
 * debugger marker. Duplicate-name detection, the saved mark and the unavailable or removed
 * announcements all query the same three component repositories.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.Events;
using EditorModule.Messages.Events.OnlineMode;
using UniformResourceName;
using FunctionalProgramming;
using EditorModule.MessageSystem;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using PresenterManager = StEditor.Application.Messages.PresenterManager;
using StEditorPresenter = StEditor.Application.Messages.StEditorPresenter;
using DebugModeRepository = StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Properties;

namespace StEditor.Application.ApplicationLayer;

internal sealed class OpenComponentInEditorService : IOpenComponentInEditorService
{
	private readonly IRepositoryAgent<Program> _programCodeRepository;
	private readonly IRepositoryAgent<Function> _functionRepository;
	private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
	/// <summary>
	/// Resolves presenters by component UId; it is told apart from the other untyped reply agent by
	/// the InjectAgent attribute on the constructor parameter.
	/// </summary>
	private readonly IReplyAgent _presenterManager;
	private readonly IReplyAgent _variableTypeRepository;
	private readonly IValidateVariablesService _validateVariablesService;
	private readonly IReplyAgent<ISerializerMessage> _serializer;
	private readonly IEventHandler _eventHandler;
	private readonly IParseSourceCodeService _parseSourceCodeService;
	/// <summary>
	/// Used through IReplyAgent casts for queries (breakpoints, possible locations, debugger
	/// location) and through an IAgent cast for the UpdateDebugMode command.
	/// </summary>
	private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
	private readonly IActualizeBreakpointService _actualizeBreakpointService;
	private readonly IAgent<Exception> _errorHandler;

	public OpenComponentInEditorService(
		IRepositoryAgent<Program> programCodeRepository,
		IRepositoryAgent<Function> functionRepository,
		IRepositoryAgent<FunctionBlock> functionBlockRepository,
		IAgent<Exception> errorHandler,
		[InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
		[InjectAgent(InjectingAgentType.VariableTypeRepository)] IReplyAgent variableTypeRepository,
		IValidateVariablesService validateVariablesService,
		IReplyAgent<ISerializerMessage> serializer,
		IParseSourceCodeService parseSourceCodeService,
		IEventHandler eventHandler,
		IRepositoryAgent<DebugMode> debugModeRepository,
		IActualizeBreakpointService actualizeBreakpointService)
	{
		_programCodeRepository = programCodeRepository;
		_functionRepository = functionRepository;
		_functionBlockRepository = functionBlockRepository;
		_errorHandler = errorHandler;
		_presenterManager = presenterManager;
		_validateVariablesService = validateVariablesService;
		_serializer = serializer;
		_parseSourceCodeService = parseSourceCodeService;
		_variableTypeRepository = variableTypeRepository;
		_eventHandler = eventHandler;
		_debugModeRepository = debugModeRepository;
		_actualizeBreakpointService = actualizeBreakpointService;
	}

	/// <summary>
	/// The program path loads all variable types and validates the program's variables first, so
	/// the presenter starts with the variables, the type names and the validation errors; missing
	/// types or a validation that cannot run fail the Result. A
	/// failed presenter creation goes to HandleProgramPresenterCreationError, and the presenter
	/// lookup follows it. If no presenter is registered for the UId, the null check throws and
	/// TryCatch reports the failure in the returned Result. A missing component or source file
	/// fails the same way.
	/// </summary>
	public Task<Result<OpenedDocumentData>> ShowProgramBy(Guid componentUId) =>
		Prelude.TryCatch(() =>
			_programCodeRepository.Ask(new LoadComponentByComponentUId(componentUId))
				.Then(program => program ?? throw new InvalidOperationException())
				.Then(program => _serializer.Ask<Option<string>>(new ReadSourceCodeFile(program.ComponentName.FileName))
					.Then(option => option.Unwrap())
					.Then(sourceCode => (program, sourceCode)))
				.Then(tuple => _variableTypeRepository.Ask<VariableType[]>(new LoadAllVariableTypes())
					.Then(variableTypes => variableTypes ?? throw new InvalidOperationException())
					.Then(variableTypes => (snapshot: tuple.program.CreateSnapshot(), tuple.sourceCode,
						variables: ImmutableList.Create(tuple.program.GetAllVariables().Select(VariableData.From).ToArray()),
						typeNames: ImmutableList.Create(variableTypes.Select(type => type.Name).ToArray()),
						errors: _validateVariablesService.ValidateBy(tuple.program, variableTypes).Match(Translator.To, ex => throw ex))))
				.Then(tuple => CreateProgramPresenter(
						tuple.snapshot,
						tuple.sourceCode,
						tuple.snapshot.Name.GetSourceCodeFileName(),
						tuple.variables,
						tuple.typeNames,
						tuple.errors)
					.MatchError(_ => HandleProgramPresenterCreationError(tuple.snapshot), CancellationToken.None)
					.Then(() => _presenterManager.Ask<IAgent?>(new PresenterManager.GetPresenterByComponentUId(tuple.snapshot.ProgramComponentUId))
						.Then(presenter => presenter ?? throw new InvalidOperationException())
						.Then(presenter => new OpenedDocumentData(tuple.snapshot.Name.GetSourceCodeFileName(), tuple.sourceCode, presenter)))));

	/// <summary>
	/// Same chain as ShowProgramBy, except that a failed creation only announces the function as
	/// unavailable under the function plugin name.
	/// </summary>
	public Task<Result<OpenedDocumentData>> ShowFunctionBy(Guid componentUId) =>
		Prelude.TryCatch(() =>
			_functionRepository.Ask(new LoadComponentByComponentUId(componentUId))
				.Then(function => function ?? throw new InvalidOperationException())
				.Then(function => _serializer.Ask<Option<string>>(new ReadSourceCodeFile(function.ComponentName.FileName))
					.Then(option => option.Unwrap())
					.Then(sourceCode => (function, sourceCode)))
				.Then(tuple => (snapshot: tuple.function.CreateSnapshot(), tuple.sourceCode))
				.Then(tuple => CreateFunctionPresenter(tuple.snapshot, tuple.sourceCode)
					.MatchError(_ => MarkComponentAsUnavailable(tuple.snapshot.FunctionComponentUId, Constants.FunctionPluginName),
						CancellationToken.None)
					.Then(() => _presenterManager.Ask<IAgent?>(new PresenterManager.GetPresenterByComponentUId(tuple.snapshot.FunctionComponentUId))
						.Then(presenter => presenter ?? throw new InvalidOperationException())
						.Then(presenter => new OpenedDocumentData(tuple.snapshot.Name.GetSourceCodeFileName(), tuple.sourceCode, presenter)))));

	/// <summary>
	/// Same chain as ShowFunctionBy, announcing failures under the function block plugin name.
	/// </summary>
	public Task<Result<OpenedDocumentData>> ShowFunctionBlockBy(Guid componentUId) =>
		Prelude.TryCatch(() =>
			_functionBlockRepository.Ask(new LoadComponentByComponentUId(componentUId))
				.Then(functionBlock => functionBlock ?? throw new InvalidOperationException())
				.Then(functionBlock => _serializer.Ask<Option<string>>(new ReadSourceCodeFile(functionBlock.ComponentName.FileName))
					.Then(option => option.Unwrap())
					.Then(sourceCode => (functionBlock, sourceCode)))
				.Then(tuple => (snapshot: tuple.functionBlock.CreateSnapshot(), tuple.sourceCode))
				.Then(tuple => CreateFunctionBlockPresenter(tuple.snapshot, tuple.sourceCode)
					.MatchError(_ => MarkComponentAsUnavailable(tuple.snapshot.FunctionBlockComponentUId, Constants.FunctionBlockPluginName),
						CancellationToken.None)
					.Then(() => _presenterManager.Ask<IAgent?>(new PresenterManager.GetPresenterByComponentUId(tuple.snapshot.FunctionBlockComponentUId))
						.Then(presenter => presenter ?? throw new InvalidOperationException())
						.Then(presenter => new OpenedDocumentData(tuple.snapshot.Name.GetSourceCodeFileName(), tuple.sourceCode, presenter)))));

	/// <summary>
	/// A parse exception is caught by TryCatch, so it reaches the caller's MatchError branch
	/// instead of escaping. Tap runs the side effects and keeps the parsed data, which Map then
	/// drops, because callers only need success or failure.
	/// </summary>
	private Task<Result<Unit>> CreateProgramPresenter(
		ProgramSnapshot programSnapshot,
		string sourceCode,
		string fileName,
		IImmutableList<VariableData> variables,
		IImmutableList<string> typeNames,
		IImmutableList<VariableError> errors) =>
		Prelude.TryCatch(() => _parseSourceCodeService.ParseProgram(sourceCode))
			.Tap(componentData =>
					LoadComponentUIdsByNameFromAllRepositories(programSnapshot.Name.Value)
						.Then(componentWithSameNamesUIds => new PresenterManager.AddNewProgramPresenter(
							programSnapshot.ProgramComponentUId,
							componentData,
							variables,
							typeNames,
							errors,
							programSnapshot.Name.GetNameByFileName(),
							fileName,
							programSnapshot.Name.Value,
							CreateNameIntersectionError(
								componentWithSameNamesUIds.Count(),
								programSnapshot.Name.Value),
							presenterAdded => HandleProgramPresenterAdded(presenterAdded, fileName)))
						.Then(command => _presenterManager.Send(command))
						.Then(() => MarkAsSaved(new HasProgramBeenSaved(programSnapshot), componentData, programSnapshot.Name, programSnapshot.ProgramComponentUId)))
			.Map(_ => Unit.Default, CancellationToken.None);

	/// <summary>
	/// Works like CreateProgramPresenter without the variable lists. Its added-callback skips the
	/// monitoring event, which only programs send.
	/// </summary>
	private Task<Result<Unit>> CreateFunctionPresenter(FunctionSnapshot functionSnapshot, string sourceCode) =>
		Prelude.TryCatch(() => _parseSourceCodeService.ParseFunction(sourceCode))
			.Tap(componentData =>
					LoadComponentUIdsByNameFromAllRepositories(functionSnapshot.Name.Value)
						.Then(componentWithSameNamesUIds => new PresenterManager.AddNewFunctionPresenter(
							functionSnapshot.FunctionComponentUId,
							componentData,
							functionSnapshot.Name.GetNameByFileName(),
							functionSnapshot.Name.GetSourceCodeFileName(),
							functionSnapshot.Name.Value,
							CreateNameIntersectionError(
								componentWithSameNamesUIds.Count(),
								functionSnapshot.Name.Value),
							presenterAdded => HandlePresenterAdded(presenterAdded, functionSnapshot.Name.GetSourceCodeFileName())))
						.Then(command => _presenterManager.Send(command))
						.Then(() => MarkAsSaved(new HasFunctionBeenSaved(functionSnapshot), componentData, functionSnapshot.Name, functionSnapshot.FunctionComponentUId)))
			.Map(_ => Unit.Default, CancellationToken.None);

	/// <summary>
	/// Identical to CreateFunctionPresenter except for the parser and the command and saved-query
	/// types.
	/// </summary>
	private Task<Result<Unit>> CreateFunctionBlockPresenter(FunctionBlockSnapshot functionBlockSnapshot, string sourceCode) =>
		Prelude.TryCatch(() => _parseSourceCodeService.ParseFunctionBlock(sourceCode))
			.Tap(componentData =>
					LoadComponentUIdsByNameFromAllRepositories(functionBlockSnapshot.Name.Value)
						.Then(componentWithSameNamesUIds => new PresenterManager.AddNewFunctionBlockPresenter(
							functionBlockSnapshot.FunctionBlockComponentUId,
							componentData,
							functionBlockSnapshot.Name.GetNameByFileName(),
							functionBlockSnapshot.Name.GetSourceCodeFileName(),
							functionBlockSnapshot.Name.Value,
							CreateNameIntersectionError(
								componentWithSameNamesUIds.Count(),
								functionBlockSnapshot.Name.Value),
							presenterAdded => HandlePresenterAdded(presenterAdded, functionBlockSnapshot.Name.GetSourceCodeFileName())))
						.Then(command => _presenterManager.Send(command))
						.Then(() => MarkAsSaved(new HasFunctionBlockBeenSaved(functionBlockSnapshot), componentData, functionBlockSnapshot.Name, functionBlockSnapshot.FunctionBlockComponentUId)))
			.Map(_ => Unit.Default, CancellationToken.None);

	/// <summary>
	/// A document is marked saved only if the serializer reports it saved and the instance name
	/// parsed from the source matches the stored name exactly. The comparison is ordinal, so parsed
	/// "main" against stored "Main" leaves the document unsaved. Unsaved documents complete at once
	/// without a presenter lookup.
	/// </summary>
	private Task MarkAsSaved(ISerializerMessage command, ComponentData data, Name name, Guid componentUId) =>
		_serializer.Ask<bool>(command)
			.Then(isSaved => isSaved && string.Equals(data.InstanceName, name.Value, StringComparison.Ordinal))
			.Then(isSaved =>
				isSaved
					? _presenterManager.Ask<IAgent?>(new PresenterManager.GetPresenterByComponentUId(componentUId))
						.Then(agent => agent ?? throw new InvalidOperationException())
						.Then(agent => agent.Send(new StEditorPresenter.MarkAsSaved()))
					: Task.CompletedTask);

	/// <summary>
	/// Builds the sender URN from the plugin name so receivers can tell which component kind became
	/// unavailable.
	/// </summary>
	private Task MarkComponentAsUnavailable(Guid componentUId, string pluginName) =>
		_eventHandler.Send(new ComponentBecameUnavailableEvent
		{
			ComponentUId = componentUId,
			SenderPluginUrn = Urn.FromNss(pluginName)
		});

	/// <summary>
	/// In online mode the monitoring-started event and the breakpoint and debugger restoration run
	/// concurrently through WhenAll, so their order is not fixed. Otherwise only the restoration
	/// runs.
	/// </summary>
	private Task HandleProgramPresenterAdded(PresenterAdded presenterAdded, string fileName) =>
		Task.WhenAll(
			presenterAdded.IsOnlineModeEnabled
				? _eventHandler.Send(new ProgramMonitoringStartedEvent
				{
					SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName),
					FileName = fileName,
					ProgramComponentUId = presenterAdded.ComponentUId
				})
				: Task.CompletedTask,
			HandlePresenterAdded(presenterAdded, fileName));

	/// <summary>
	/// The breakpoint path drops the extension but keeps the directory: "src/Main.st" becomes
	/// "src/Main", and "Main.st" becomes "Main" because GetDirectoryName returns an empty string
	/// there. A null directory, as for a root path, throws. Breakpoints are always restored;
	/// possible locations and the debugger marker are only loaded in online mode.
	/// </summary>
	private Task HandlePresenterAdded(PresenterAdded presenterAdded, string fileName) =>
		Task.WhenAll(
			ActualizeBreakpointLocationsBy(
				presenterAdded.ComponentUId,
				Path.Combine(Path.GetDirectoryName(fileName) ?? throw new InvalidOperationException(),
					Path.GetFileNameWithoutExtension(fileName)),
				presenterAdded.Presenter),
			presenterAdded.IsOnlineModeEnabled
				? Task.WhenAll(
					((IReplyAgent)_debugModeRepository)
						.Ask<FList<BreakpointLocation>>(new DebugModeRepository.LoadPossibleLocationsByComponentUId(presenterAdded.ComponentUId))
						.AsOption()
						.Tap(possibleLocations =>
							presenterAdded.Presenter.Send(new StEditorPresenter.UpdatePossibleBreakpointLocations(
								possibleLocations.Select(location => location.LineNumber),
								possibleLocations.Select(location => location.Offset)))),
					((IReplyAgent)_debugModeRepository)
						.Ask<Option<DebuggerLocation>>(new DebugModeRepository.LoadDebuggerLocation())
						.Where(location => location.ComponentUId == presenterAdded.ComponentUId)
						.Tap(location => presenterAdded.Presenter.Send(new StEditorPresenter.UpdateDebuggerMarkerLocation(location.LineNumber))))
				: Task.CompletedTask);

	private Task ActualizeBreakpointLocationsBy(Guid componentUId, string fileName, IAgent presenter) =>
		Prelude.Lift(
				(savedBreakpoints, sourceCode) => savedBreakpoints.Aggregate(FList<Breakpoint>.Empty, (acc, breakpoint) =>
					_actualizeBreakpointService.ActualizeLocation(breakpoint, sourceCode)
						.Match<FList<Breakpoint>>(validBreakpoint =>
							acc.Any(b => b.Location == validBreakpoint.Location)
								? acc
								: acc.AddLast(validBreakpoint), () => acc)),
				((IReplyAgent)_debugModeRepository)
					.Ask<FList<Breakpoint>>(new DebugModeRepository.LoadBreakpointsByComponentUId(componentUId))
					.AsOption()
					.GetOrElse(() => throw new InvalidOperationException()),
				_serializer.Ask<Option<string>>(new ReadSourceCodeFile(fileName))
					.GetOrElse(() => throw new InvalidOperationException()))
			.AsOption()
			.Tap(breakpoints =>
				((IAgent)_debugModeRepository).Send(
					new DebugModeRepository.UpdateDebugMode(debugMode =>
						debugMode.AsTask()
							.Then(debug => debug.Execute(new UpdateBreakpointCollectionByComponentUId(
								componentUId, breakpoints))),
						() => breakpoints.IsEmpty
							? Task.CompletedTask
							: presenter.Send(new StEditorPresenter.SetBreakpoints(breakpoints.Select(Translator.To))),
						ex => _errorHandler.Send(ex))))
			.Ignore();

	/// <summary>
	/// The unavailable event is always sent first. ProgramRemovedEvent follows only when exactly
	/// one component carries the name, because a name shared with duplicates is still in use after
	/// this program fails.
	/// </summary>
	private Task HandleProgramPresenterCreationError(ProgramSnapshot snapshot) =>
		LoadComponentUIdsByNameFromAllRepositories(snapshot.Name.Value)
			.Then(componentUIds =>
				MarkComponentAsUnavailable(snapshot.ProgramComponentUId, Constants.ProgramPluginName)
					.Then(() =>
						componentUIds.Count() != 1
							? Task.CompletedTask
							: _eventHandler.Send(new ProgramRemovedEvent
							{
								SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName),
								ProgramName = snapshot.Name.Value
							})));

	/// <summary>
	/// The three repositories are queried together, and a null reply counts as no matches. UIds are
	/// concatenated in program, function, function block order, so duplicates across kinds are
	/// counted.
	/// </summary>
	private Task<FList<Guid>> LoadComponentUIdsByNameFromAllRepositories(string componentName) =>
		Prelude.Lift(
			(programUids, functionUIds, functionBlockUids) =>
				(programUids ?? FList.CreateRange<Guid>())
				.Concat(functionUIds ?? FList.CreateRange<Guid>())
				.Concat(functionBlockUids ?? FList.CreateRange<Guid>())
				.ToFList(),
			((IReplyAgent)_programCodeRepository).Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
			((IReplyAgent)_functionRepository).Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
			((IReplyAgent)_functionBlockRepository).Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)));

	/// <summary>
	/// Counts of 0 or 1 give an empty error, meaning no name conflict. A count of 2 or more gives
	/// the duplicate-name message, with the component name formatted into the title.
	/// </summary>
	private static Error CreateNameIntersectionError(int uidsCount, string componentName) =>
		uidsCount > 1
			? Error.WithMessage(Resources.DuplicateProgramName, string.Format(Resources.DuplicateProgramNameTitle, componentName))
			: Error.AsEmpty();
}
