/*
 * Renames one program, function or function block by running a saga of registered steps, and one
 * of the Configure methods picks the component kind. A read-only check loads the component and
 * works out the new name. It rejects a name that has not changed or whose file name is too long.
 * Then the repository rename, the file rename and the breakpoint file-name update run, each paired
 * with a rollback. Later steps publish a captured name-mismatch event, refresh the open editor,
 * move the document in the language server, raise name-conflict events, send the result and
 * request diagnostics. Steps pass state through the option fields, which earlier steps fill and
 * later steps and the outcome handlers unwrap, and every outcome handler ends by completing the
 * context header.
 */
namespace StEditor.Application.ApplicationLayer;

using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using static FunctionalProgramming.OptionExtensions;

using Resources = StEditor.Application.Properties.Resources;

using UniformResourceName;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.FunctionBlockRepository;

using Commands = StEditor.Application.Domain.DebugMode.Commands;
using ProgramCodeCommands = StEditor.Application.Domain.ProgramCode.Commands;
using LanguageServerProxy.Messages;
using StEditor.Application.Messages.PresenterManager;
using Name = StEditor.Application.Domain.Name;
using StEditor.Application.Messages.StEditorPresenter;
using GetSourceCode = StEditor.Application.Messages.StEditorPresenter.GetSourceCode;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using LanguageServerProxy.Messages.Commands;

using Constants = StEditor.Application.Constants;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.DebugMode;

internal sealed class RenameComponentOrchestrator : Orchestrator
{
	/// <summary>
	/// Receives exceptions that are not sent back through the return channel: failures after the
	/// result was committed, and the compensation-failure notice.
	/// </summary>
	private readonly IAgent<Exception> _errorHandler;

	private readonly IRepositoryAgent<Domain.ProgramCode.Program> _programRepository;
	private readonly IRepositoryAgent<Domain.Function.Function> _functionRepo;
	private readonly IRepositoryAgent<Domain.FunctionBlock.FunctionBlock> _functionBlockRepo;
	private readonly IReplyAgent<ISerializerMessage> _serializeAgent;

	/// <summary>
	/// Carries the component UId, the requested new name, the return channel for results and the
	/// header that every outcome handler completes.
	/// </summary>
	private readonly RenameComponentContext _context;
	private readonly DomainEventHandler _domainEventHandler;
	private readonly IReplyAgent _presenterManager;
	private readonly IEventHandler _eventHandler;
	private readonly IDomainHandlers _domainHandlers;
	private readonly IAgent<ILanguageServerMessage> _lspDispatcher;
	private readonly IRepositoryAgent<Domain.DebugMode.DebugMode> _debugModeRepository;
	private readonly IAgent _updateDiagnosticService;
	private readonly IAgent _componentValidationThrottle;

	/// <summary>
	/// Set only when the check step accepts the rename; the rollbacks and the conflict check unwrap
	/// it to restore or compare the old name.
	/// </summary>
	private Option<Name> _lastName;
	/// <summary>
	/// Set before the equal-name and length checks, so a rename rejected for an unchanged name
	/// still has it for SendRenameResult.
	/// </summary>
	private Option<Name> _newName;
	/// <summary>
	/// Filled by whichever callback reports an error; the compensation handlers unwrap it, so every
	/// path that starts compensation must set it first.
	/// </summary>
	private Option<Exception> _failureReason;
	/// <summary>
	/// Chosen by component kind in the check step; it tags conflict events and diagnostic results
	/// with the plugin they come from.
	/// </summary>
	private Option<Urn> _senderPluginUrn;

	/// <summary>
	/// Only the snapshot that matches the configured component kind is ever filled, by the
	/// Construct method inside the repository update; the file, breakpoint and commit steps read
	/// it.
	/// </summary>
	private Option<Domain.ProgramCode.ProgramSnapshot> _updatedProgramSnapshot;
	private Option<Domain.Function.FunctionSnapshot> _updatedFunctionSnapshot;
	private Option<Domain.FunctionBlock.FunctionBlockSnapshot> _updatedFunctionBlockSnapshot;
	/// <summary>
	/// Captured by the transactional handler during the repository rename and published later by
	/// SendNameMismatchEvent; None if the domain raised no such event.
	/// </summary>
	private Option<ComponentNameMismatchWithFileNameFixedEvent> _outsideNameMismatchEvent;

	/// <summary>
	/// None when no editor is open for the component. That sends NotifyLspAboutRename to the file
	/// on disk and makes UpdateNameOnView and diagnostics forwarding skip the view.
	/// </summary>
	private Option<IReplyAgent> _editorPresenter;

	/// <summary>
	/// Must be set before SendRenameResult runs, since that method unwraps it to compute
	/// HasUnsavedChanges.
	/// </summary>
	private Option<bool> _hasComponentBeenSaved;
	/// <summary>
	/// Set only when the file name is too long; OnSagaRejected then sends this error instead of a
	/// rename result.
	/// </summary>
	private Option<UserProjectErrorResult> _userError;
	/// <summary>
	/// Becomes true once the result has been sent; OnSagaFailed reads it so that it does not send a
	/// second result through the return channel.
	/// </summary>
	private bool _renameWasCommited;

	/// <summary>
	/// The two untyped IAgent parameters are told apart only by their InjectAgent attributes, so
	/// swapping the attributes would swap the diagnostic service and the validation throttle.
	/// </summary>
	internal RenameComponentOrchestrator(
		IAgent<Exception> errorHandler,
		IAgent<LogMessage> logAgent,
		IRepositoryAgent<Domain.ProgramCode.Program> programRepository,
		RenameComponentContext context,
		IReplyAgent<ISerializerMessage> serializeAgent,
		IReplyAgent presenterManager,
		IEventHandler eventHandler,
		IDomainHandlers domainHandlers,
		IAgent<ILanguageServerMessage> lspDispatcher,
		IRepositoryAgent<Domain.Function.Function> functionRepo,
		IRepositoryAgent<Domain.FunctionBlock.FunctionBlock> functionBlockRepo,
		[InjectAgent(InjectingAgentType.UpdateDiagnosticService)] IAgent updateDiagnosticService,
		[InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle,
		IRepositoryAgent<Domain.DebugMode.DebugMode> debugModeRepository)
		: base(errorHandler, logAgent)
	{
		_errorHandler = errorHandler;
		_programRepository = programRepository;
		_context = context;
		_serializeAgent = serializeAgent;
		_presenterManager = presenterManager;
		_eventHandler = eventHandler;
		_domainHandlers = domainHandlers;
		_lspDispatcher = lspDispatcher;
		_functionRepo = functionRepo;
		_functionBlockRepo = functionBlockRepo;
		_debugModeRepository = debugModeRepository;
		_updateDiagnosticService = updateDiagnosticService;
		_componentValidationThrottle = componentValidationThrottle;
	}

	/// <summary>
	/// Registers the program step list. The check step only reads. The rename and file-rename steps
	/// each pair with a rollback, and the breakpoint update is registered as the pivoting step with
	/// its own rollback. The remaining steps are repeatable and have no rollback.
	/// </summary>
	internal void ConfigureForProgram()
	{
		AddReadOnlyStep("CanRenameProgram", CanRenameProgram);

		AddCompensableStep("RenameProgram", RenameProgram, RollbackRenameProgram);
		AddCompensableStep("RenameProgramFile", RenameProgramFile, RollbackRenameProgramFile);
		AddPivotingStep(
			"UpdateProgramBreakpointsFileName",
			UpdateProgramBreakpointsFileName,
			RollbackUpdateProgramBreakpointsFileName);

		AddRepeatableStep("SendNameMismatchEvent", SendNameMismatchEvent);
		AddRepeatableStep("LoadComponentEditor", LoadComponentEditor);
		AddRepeatableStep("UpdateNameOnView", UpdateNameOnView);
		AddRepeatableStep("NotifyLspAboutRename", NotifyLspAboutRename);
		AddRepeatableStep("CheckNameConflicts", CheckProgramNameConflicts);
		AddRepeatableStep("CommitSuccessProgramRename", CommitSuccessProgramRename);
		AddRepeatableStep("RequestDiagnostics", RequestDiagnostics);
	}

	/// <summary>
	/// Same order as the program list; only the check, the repository, the file message and the
	/// conflict producer differ.
	/// </summary>
	internal void ConfigureForFunction()
	{
		AddReadOnlyStep("CanRenameFunction", CanRenameFunction);

		AddCompensableStep("RenameFunction", RenameFunction, RollbackRenameFunction);
		AddCompensableStep("RenameFunctionFile", RenameFunctionFile, RollbackRenameFunctionFile);
		AddPivotingStep(
			"UpdateFunctionBreakpointsFileName",
			UpdateFunctionBreakpointsFileName,
			RollbackUpdateFunctionBreakpointsFileName);

		AddRepeatableStep("SendNameMismatchEvent", SendNameMismatchEvent);
		AddRepeatableStep("LoadComponentEditor", LoadComponentEditor);
		AddRepeatableStep("UpdateNameOnView", UpdateNameOnView);
		AddRepeatableStep("NotifyLspAboutRename", NotifyLspAboutRename);
		AddRepeatableStep("CheckNameConflicts", CheckFunctionNameConflicts);
		AddRepeatableStep("CommitSuccessFunctionRename", CommitSuccessFunctionRename);
		AddRepeatableStep("RequestDiagnostics", RequestDiagnostics);
	}

	/// <summary>
	/// Same layout again for function blocks, using the function block repository and file message.
	/// </summary>
	internal void ConfigureForFunctionBlock()
	{
		AddReadOnlyStep("CanRenameFunctionBlock", CanRenameFunctionBlock);

		AddCompensableStep("RenameFunctionBlock", RenameFunctionBlock, RollbackRenameFunctionBlock);
		AddCompensableStep("RenameFunctionBlockFile", RenameFunctionBlockFile, RollbackRenameFunctionBlockFile);
		AddPivotingStep(
			"UpdateFunctionBlockBreakpointsFileName",
			UpdateFunctionBlockBreakpointsFileName,
			RollbackUpdateFunctionBlockBreakpointsFileName);

		AddRepeatableStep("SendNameMismatchEvent", SendNameMismatchEvent);
		AddRepeatableStep("LoadComponentEditor", LoadComponentEditor);
		AddRepeatableStep("UpdateNameOnView", UpdateNameOnView);
		AddRepeatableStep("NotifyLspAboutRename", NotifyLspAboutRename);
		AddRepeatableStep("CheckNameConflicts", CheckFunctionBlockNameConflicts);
		AddRepeatableStep("CommitSuccessFunctionBlockRename", CommitSuccessFunctionBlockRename);
		AddRepeatableStep("RequestDiagnostics", RequestDiagnostics);
	}

	/// <summary>
	/// Loads the component; if it is missing, an InvalidOperationException is recorded and the saga
	/// fails. Otherwise there are three outcomes. Identical names reject after asking the
	/// serializer whether the component is saved. A source file name longer than 260 characters
	/// rejects with a user error. Any other name stores the old name and plugin URN and continues.
	/// </summary>
	private Task CanRenameProgram() =>
		_programRepository
			.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
			.AsOption()
			.IfNone(() =>
			{
				_failureReason = new InvalidOperationException();
				return SagaFailure();
			})
			.Map(program => (program, lastName: program.ComponentName, newName: program.ComponentName.WithNewName(_context.NewName)))
			.Tap(tuple => _newName = tuple.newName)
			.Tap(tuple =>
			{
				// The saved flag is fetched first because OnSagaRejected, with no user error set,
				// sends a rename result that unwraps it. Example: renaming an unsaved component to
				// its current name returns a result with HasUnsavedChanges true.
				if (tuple.lastName.Equals(tuple.newName))
				{
					return _serializeAgent.Ask<bool>(new HasProgramBeenSaved(tuple.program.CreateSnapshot()))
						.Then(isSaved => _hasComponentBeenSaved = isSaved)
						.Then(() => RejectSaga("Names are Equal"));
				}

				// Example: a source code file name of 261 characters is rejected here, while one
				// of 260 passes. Neither the old name nor the plugin URN is stored on this path.
				if (tuple.newName.GetSourceCodeFileName().Length > Constants.MaxFileNameLength)
				{
					// The error names the program plugin and carries the old name value.
					_userError = new UserProjectErrorResult(
						ImmutableArray.Create(
							new UserProjectError(
								Resources.FilePathIsGreaterThanAllowedTitle,
								$"{Resources.FilePathIsGreaterThanAllowed} {Resources.ProgramWasNotCreated}",
								new ErrorCode(ErrorCategory.User, 0),
								new object())),
						Constants.ProgramPluginName,
						tuple.lastName.Value);
					return RejectSaga(Resources.FilePathIsGreaterThanAllowed);
				}
				else
				{
					_lastName = tuple.lastName;
					_senderPluginUrn = Urn.FromNss(Constants.ProgramPluginName);
					return ContinueSaga();
				}
			});

	/// <summary>
	/// Same three-way check as CanRenameProgram, using the function repository, the saved-state
	/// message and the plugin name.
	/// </summary>
	private Task CanRenameFunction() =>
		_functionRepo
			.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
			.AsOption()
			.IfNone(() =>
			{
				_failureReason = new InvalidOperationException();
				return SagaFailure();
			})
			.Map(function => (function, lastName: function.ComponentName, newName: function.ComponentName.WithNewName(_context.NewName)))
			.Tap(tuple => _newName = tuple.newName)
			.Tap(tuple =>
			{
				if (tuple.lastName.Equals(tuple.newName))
				{
					return _serializeAgent.Ask<bool>(new HasFunctionBeenSaved(tuple.function.CreateSnapshot()))
						.Then(isSaved => _hasComponentBeenSaved = isSaved)
						.Then(() => RejectSaga("Names are Equal"));
				}

				if (tuple.newName.GetSourceCodeFileName().Length > Constants.MaxFileNameLength)
				{
					_userError = new UserProjectErrorResult(
						ImmutableArray.Create(
							new UserProjectError(
								Resources.FilePathIsGreaterThanAllowedTitle,
								$"{Resources.FilePathIsGreaterThanAllowed} {Resources.FunctionWasNotCreated}",
								new ErrorCode(ErrorCategory.User, 0),
								new object())),
						Constants.FunctionPluginName,
						tuple.lastName.Value);
					return RejectSaga(Resources.FilePathIsGreaterThanAllowed);
				}
				else
				{
					_lastName = tuple.lastName;
					_senderPluginUrn = Urn.FromNss(Constants.FunctionPluginName);
					return ContinueSaga();
				}
			});

	/// <summary>
	/// Same three-way check again, for function blocks.
	/// </summary>
	private Task CanRenameFunctionBlock() =>
		_functionBlockRepo
			.Ask(new LoadComponentByComponentUId(_context.ComponentUId))
			.AsOption()
			.IfNone(() =>
			{
				_failureReason = new InvalidOperationException();
				return SagaFailure();
			})
			.Map(functionBlock => (functionBlock, lastName: functionBlock.ComponentName, newName: functionBlock.ComponentName.WithNewName(_context.NewName)))
			.Tap(tuple => _newName = tuple.newName)
			.Tap(tuple =>
			{
				if (tuple.lastName.Equals(tuple.newName))
				{
					return _serializeAgent.Ask<bool>(new HasFunctionBlockBeenSaved(tuple.functionBlock.CreateSnapshot()))
						.Then(isSaved => _hasComponentBeenSaved = isSaved)
						.Then(() => RejectSaga("Names are Equal"));
				}

				if (tuple.newName.GetSourceCodeFileName().Length > Constants.MaxFileNameLength)
				{
					_userError = new UserProjectErrorResult(
						ImmutableArray.Create(
							new UserProjectError(
								Resources.FilePathIsGreaterThanAllowedTitle,
								$"{Resources.FilePathIsGreaterThanAllowed} {Resources.FunctionBlockWasNotCreated}",
								new ErrorCode(ErrorCategory.User, 0),
								new object())),
						Constants.FunctionBlockPluginName,
						tuple.lastName.Value);
					return RejectSaga(Resources.FilePathIsGreaterThanAllowed);
				}
				else
				{
					_lastName = tuple.lastName;
					_senderPluginUrn = Urn.FromNss(Constants.FunctionBlockPluginName);
					return ContinueSaga();
				}
			});

	/// <summary>
	/// Updates the stored program through the repository. ConstructRenameProgram applies the rename
	/// and captures the snapshot, and a transactional handler records any
	/// NameMismatchWithFileNameFixed event raised during the update. Success continues; an error is
	/// recorded and fails the saga instead of starting compensation.
	/// </summary>
	private Task RenameProgram() =>
		_programRepository
			.Send(new UpdateProgramByComponentUId(
				_context.ComponentUId,
				ConstructRenameProgram,
				_domainHandlers.RegisterTransactionalHandler<Domain.Events.NameMismatchWithFileNameFixed>(ev => Handle(ev, Urn.FromNss(Constants.ProgramPluginName))),
				ContinueSaga,
				error => Task.CompletedTask
					.Then(() => _failureReason = error)
					.Then(SagaFailure)));

	/// <summary>
	/// Runs inside the repository update; the snapshot it stores is where the file and breakpoint
	/// steps get the new file name and the ids.
	/// </summary>
	private Task<Option<Domain.ProgramCode.ProgramSnapshot>> ConstructRenameProgram(Domain.ProgramCode.Program program) =>
			Task
				.CompletedTask
				.Then(() => program.Execute(new ProgramCodeCommands.Rename(_newName.Unwrap())))
				.Then(() => _updatedProgramSnapshot = program.CreateSnapshot());

	/// <summary>
	/// Renames back to the stored old name with no domain event handler, so no mismatch event is
	/// captured during rollback. Success moves compensation on; an error counts as a critical
	/// compensation failure.
	/// </summary>
	private Task RollbackRenameProgram() =>
		_programRepository
			.Send(new UpdateProgramByComponentUId(
				_context.ComponentUId,
				program => Task
					.CompletedTask
					.Then(() => program.Execute(new ProgramCodeCommands.Rename(_lastName.Unwrap()))),
				null,
				CompensateSaga,
				error => Task.CompletedTask
					.Then(() => _failureReason = error)
					.Then(CriticalCompensationFailure)));

	/// <summary>
	/// Function counterpart of RenameProgram; the event handler tags any mismatch event with the
	/// function plugin URN.
	/// </summary>
	private Task RenameFunction() =>
		_functionRepo
			.Send(new UpdateFunctionByComponentUId(
				_context.ComponentUId,
				ConstructRenameFunction,
				_domainHandlers.RegisterTransactionalHandler<Domain.Events.NameMismatchWithFileNameFixed>(ev => Handle(ev, Urn.FromNss(Constants.FunctionPluginName))),
				ContinueSaga,
				error => Task.CompletedTask
					.Then(() => _failureReason = error)
					.Then(SagaFailure)));

	private Task<Option<Domain.Function.FunctionSnapshot>> ConstructRenameFunction(Domain.Function.Function function) =>
			Task
				.CompletedTask
				.Then(() => function.Execute(new ProgramCodeCommands.Rename(_newName.Unwrap())))
				.Then(() => _updatedFunctionSnapshot = function.CreateSnapshot());

	/// <summary>
	/// Restores the old function name, with the same callback rules as RollbackRenameProgram.
	/// </summary>
	private Task RollbackRenameFunction() =>
		_functionRepo
			.Send(new UpdateFunctionByComponentUId(
					_context.ComponentUId,
						func => Task
							.CompletedTask
							.Then(() => func.Execute(new ProgramCodeCommands.Rename(_lastName.Unwrap()))),
					null,
					CompensateSaga,
					error => Task.CompletedTask
						.Then(() => _failureReason = error)
						.Then(CriticalCompensationFailure)
			));

	/// <summary>
	/// Function block counterpart of RenameProgram, tagged with the function block plugin URN.
	/// </summary>
	private Task RenameFunctionBlock() =>
		_functionBlockRepo
			.Send(new UpdateFunctionBlockByComponentUId(
				_context.ComponentUId,
				ConstructRenameFunctionBlock,
				_domainHandlers.RegisterTransactionalHandler<Domain.Events.NameMismatchWithFileNameFixed>(ev => Handle(ev, Urn.FromNss(Constants.FunctionBlockPluginName))),
				ContinueSaga,
				error => Task.CompletedTask
					.Then(() => _failureReason = error)
					.Then(SagaFailure)));

	private Task<Option<Domain.FunctionBlock.FunctionBlockSnapshot>> ConstructRenameFunctionBlock(Domain.FunctionBlock.FunctionBlock functionBlock) =>
			Task
				.CompletedTask
				.Then(() => functionBlock.Execute(new ProgramCodeCommands.Rename(_newName.Unwrap())))
				.Then(() => _updatedFunctionBlockSnapshot = functionBlock.CreateSnapshot());

	/// <summary>
	/// Restores the old function block name, with the same callback rules as the other rollbacks.
	/// </summary>
	private Task RollbackRenameFunctionBlock() =>
		_functionBlockRepo
			.Send(new UpdateFunctionBlockByComponentUId(
					_context.ComponentUId,
						block => Task
							.CompletedTask
							.Then(() => block.Execute(new ProgramCodeCommands.Rename(_lastName.Unwrap()))),
					null,
					CompensateSaga,
					error => Task.CompletedTask
						.Then(() => _failureReason = error)
						.Then(CriticalCompensationFailure)
			));

	/// <summary>
	/// Asks the serializer to move the file from the old name's file name to the snapshot's, keyed
	/// by the unique id. Nothing is sent when no snapshot was captured. A failure records the
	/// exception and starts compensation, so the paired rollback of the repository rename can run.
	/// </summary>
	private Task RenameProgramFile() =>
		_updatedProgramSnapshot.Tap(updatedSnapshot =>
			_serializeAgent
				.Send(new RenameProgramFile(
					_lastName.Unwrap().FileName,
					updatedSnapshot.Name.FileName,
					updatedSnapshot.UniqueId,
					ContinueSaga,
					ex => Task.CompletedTask
						.Then(() => _failureReason = ex)
						.Then(CompensateSaga))));

	/// <summary>
	/// Same message with source and target swapped, moving the file back to the old name; a failure
	/// here is critical.
	/// </summary>
	private Task RollbackRenameProgramFile() =>
		_updatedProgramSnapshot.Tap(updatedSnapshot =>
			_serializeAgent
				.Send(new RenameProgramFile(
					updatedSnapshot.Name.FileName,
					_lastName.Unwrap().FileName,
					updatedSnapshot.UniqueId,
					CompensateSaga,
					ex => Task.CompletedTask
						.Then(() => _failureReason = ex)
						.Then(CriticalCompensationFailure))));

	/// <summary>
	/// Function file rename, following the same rules as RenameProgramFile.
	/// </summary>
	private Task RenameFunctionFile() =>
		_updatedFunctionSnapshot.Tap(updatedSnapshot =>
			_serializeAgent
				.Send(new RenameFunctionFile(
					_lastName.Unwrap().FileName,
					updatedSnapshot.Name.FileName,
					updatedSnapshot.UniqueId,
					ContinueSaga,
					ex => Task.CompletedTask
						.Then(() => _failureReason = ex)
						.Then(CompensateSaga))));

	/// <summary>
	/// Moves the function file back; a failure is critical.
	/// </summary>
	private Task RollbackRenameFunctionFile() =>
		_updatedFunctionSnapshot.Tap(updatedSnapshot =>
			_serializeAgent
				.Send(new RenameFunctionFile(
					updatedSnapshot.Name.FileName,
					_lastName.Unwrap().FileName,
					updatedSnapshot.UniqueId,
					CompensateSaga,
					ex => Task.CompletedTask
						.Then(() => _failureReason = ex)
						.Then(CriticalCompensationFailure))));

	/// <summary>
	/// Function block file rename, following the same rules as RenameProgramFile.
	/// </summary>
	private Task RenameFunctionBlockFile() =>
		_updatedFunctionBlockSnapshot.Tap(updatedSnapshot =>
			_serializeAgent
				.Send(new RenameFunctionBlockFile(
					_lastName.Unwrap().FileName,
					updatedSnapshot.Name.FileName,
					updatedSnapshot.UniqueId,
					ContinueSaga,
					ex => Task.CompletedTask
						.Then(() => _failureReason = ex)
						.Then(CompensateSaga))));

	/// <summary>
	/// Moves the function block file back; a failure is critical.
	/// </summary>
	private Task RollbackRenameFunctionBlockFile() =>
		_updatedFunctionBlockSnapshot.Tap(updatedSnapshot =>
			_serializeAgent
				.Send(new RenameFunctionBlockFile(
					updatedSnapshot.Name.FileName,
					_lastName.Unwrap().FileName,
					updatedSnapshot.UniqueId,
					CompensateSaga,
					ex => Task.CompletedTask
						.Then(() => _failureReason = ex)
						.Then(CriticalCompensationFailure))));

	/// <summary>
	/// Passes the program component UId and new file name from the snapshot to the shared
	/// breakpoint update.
	/// </summary>
	private Task UpdateProgramBreakpointsFileName() =>
		_updatedProgramSnapshot
			.Tap(snapshot => UpdateBreakpointsFileName(snapshot.ProgramComponentUId, snapshot.Name.FileName))
			.Ignore();

	private Task UpdateFunctionBreakpointsFileName() =>
		_updatedFunctionSnapshot
			.Tap(snapshot => UpdateBreakpointsFileName(snapshot.FunctionComponentUId, snapshot.Name.FileName))
			.Ignore();

	private Task UpdateFunctionBlockBreakpointsFileName() =>
		_updatedFunctionBlockSnapshot
			.Tap(snapshot => UpdateBreakpointsFileName(snapshot.FunctionBlockComponentUId, snapshot.Name.FileName))
			.Ignore();

	/// <summary>
	/// Sends an update that reads the current debug mode, filters and renames this component's
	/// breakpoints from its snapshot, and writes them back with a command keyed by the same UId.
	/// Success continues; a failure records the error and starts compensation.
	/// </summary>
	private Task UpdateBreakpointsFileName(Guid componentUId, string newFileName) =>
		_debugModeRepository.Send(new UpdateDebugMode(debugMode =>
			debugMode
				.AsTask()
				.Then(debug =>
					debug.Execute(new Commands.UpdateBreakpointCollectionByComponentUId(
						componentUId,
						ChangeBreakpointsFileNameBy(
							componentUId: componentUId,
							debug.CreateSnapshot().Breakpoints,
							newFileName)))).Ignore(),
				ContinueSaga,
					ex =>
						(_failureReason = ex)
							.AsTask()
							.Then(CompensateSaga),
				null));

	/// <summary>
	/// Points breakpoints back at the old file name; the snapshot is used only for the component
	/// UId.
	/// </summary>
	private Task RollbackUpdateProgramBreakpointsFileName() =>
		_updatedProgramSnapshot
			.Tap(snapshot => RollbackUpdateBreakpointsFileName(
				snapshot.ProgramComponentUId,
				_lastName.Unwrap().FileName))
			.Ignore();

	private Task RollbackUpdateFunctionBreakpointsFileName() =>
		_updatedFunctionSnapshot
			.Tap(snapshot => RollbackUpdateBreakpointsFileName(
				snapshot.FunctionComponentUId,
				_lastName.Unwrap().FileName))
			.Ignore();

	private Task RollbackUpdateFunctionBlockBreakpointsFileName() =>
		_updatedFunctionBlockSnapshot
			.Tap(snapshot => RollbackUpdateBreakpointsFileName(
				snapshot.FunctionBlockComponentUId,
				_lastName.Unwrap().FileName))
			.Ignore();

	/// <summary>
	/// Mirror of UpdateBreakpointsFileName using the old file name; success moves compensation on
	/// and a failure is critical.
	/// </summary>
	private Task RollbackUpdateBreakpointsFileName(Guid componentUId, string oldFileName) =>
		_debugModeRepository.Send(new UpdateDebugMode(debugMode =>
			debugMode
				.AsTask()
				.Then(debug => debug.Execute(
						new Commands.UpdateBreakpointCollectionByComponentUId(
							componentUId,
							ChangeBreakpointsFileNameBy(
								componentUId: componentUId,
								debug.CreateSnapshot().Breakpoints,
								oldFileName)))).Ignore(),
			CompensateSaga,
			ex =>
					(_failureReason = ex)
						.AsTask()
						.Then(CriticalCompensationFailure),
			null));

	/// <summary>
	/// Keeps only breakpoints whose location belongs to the given component and gives each the file
	/// name with its extension set to st. Example: breakpoints for components A, B and A with the
	/// new file name Pump.prg give two A breakpoints at Pump.st. The B breakpoint is left out of
	/// the returned list rather than kept unchanged.
	/// </summary>
	private static FList<Domain.DebugMode.Breakpoint> ChangeBreakpointsFileNameBy(
		Guid componentUId,
		FList<Domain.DebugMode.Breakpoint> breakpoints,
		string newFileName) =>
			breakpoints
				.Choose(breakpoint =>
					Prelude.Some()
						.Where(_ => breakpoint.Location.ComponentUId == componentUId)
						.Map(_ => breakpoint.WithNewFileName(Path.ChangeExtension(newFileName, Constants.SourceCodeExtension))));

	/// <summary>
	/// Publishes the event captured during the repository rename, if there was one, to the event
	/// handler; the saga continues in both cases.
	/// </summary>
	private Task SendNameMismatchEvent() =>
		_outsideNameMismatchEvent
			.Tap(ev => _eventHandler.Send(ev))
			.MatchAll(ContinueSaga);

	/// <summary>
	/// Asks the presenter manager for this component's editor and stores the answer as an option
	/// that later steps branch on.
	/// </summary>
	private Task LoadComponentEditor() =>
		_presenterManager
			.Ask<IReplyAgent>(new GetPresenterByComponentUId(_context.ComponentUId))
			.Then(presenter => _editorPresenter = presenter.AsOption())
			.Then(ContinueSaga);

	/// <summary>
	/// Only an open editor is told the new name and source file name; without one the step just
	/// continues. The check step sets _newName before it accepts, so the throw is not reached after
	/// acceptance.
	/// </summary>
	private Task UpdateNameOnView() =>
		_editorPresenter
			.Tap(presenter => _newName
				.ThrowIfNone<InvalidOperationException>()
				.Tap(newName => presenter.Send(new UpdateName(newName.Value, newName.GetSourceCodeFileName())))
				.Ignore())
			.MatchAll(ContinueSaga);

	/// <summary>
	/// Moves the document to its new file name in the language server. With no open editor, it
	/// reads the renamed file's source through the serializer, opens it under the new name and then
	/// closes it again. With an open editor, it takes the editor's current text, closes the old
	/// file name and then opens the new one, so the server gets the text shown in the editor. A
	/// missing source throws InvalidOperationException.
	/// </summary>
	private Task NotifyLspAboutRename() =>
		Prelude
			.Some(_newName.Unwrap().GetSourceCodeFileName())
			.Tap(fileName =>
				_editorPresenter
					.IfNone(Task () =>
						_serializeAgent
							.Ask<Option<string>>(new ReadSourceCodeFile(_newName.Unwrap().FileName))
							.IfNone(Task () => throw new InvalidOperationException())
							.Tap(sourceCode => OpenDocumentInLsp(fileName, sourceCode))
							.Tap(_ => CloseDocumentInLsp(fileName))
							.Ignore())
					.Map(presenter =>
						presenter
							.Ask<string>(new GetSourceCode())
							.AsOption()
							.GetOrElse(() => throw new InvalidOperationException())
							.Then(sourceCode =>
								Prelude
									.Some(presenter)
									.Tap(_ => CloseDocumentInLsp(_lastName.Unwrap().GetSourceCodeFileName()))
									.Tap(_ => OpenDocumentInLsp(fileName, sourceCode))))
					.Ignore())
			.MatchAll(ContinueSaga);

	/// <summary>
	/// Opens a document with the st language id; both callbacks do nothing, so the saga does not
	/// depend on how the language server answers.
	/// </summary>
	private Task OpenDocumentInLsp(string fileName, string sourceCode) =>
		_lspDispatcher.Send(
			new OpenDocumentCommand
			{
				Content = sourceCode,
				Identifier = new FileIdentifier(fileName),
				LanguageId = "st",
				OnSuccess = () => Task.CompletedTask,
				OnFailure = () => Task.CompletedTask
			});

	/// <summary>
	/// Close counterpart; its outcome is ignored the same way.
	/// </summary>
	private Task CloseDocumentInLsp(string fileName) =>
		_lspDispatcher.Send(
			new CloseDocumentCommand
			{
				Identifier = new FileIdentifier(fileName),
				OnSuccess = () => Task.CompletedTask,
				OnFailure = () => Task.CompletedTask
			});

	/// <summary>
	/// Programs use the producer that also raises program intersection events; functions and
	/// function blocks share the plain validation producer.
	/// </summary>
	private Task CheckProgramNameConflicts() => CheckNameConflicts(ProduceProgramNameIntersectionEvents);

	private Task CheckFunctionNameConflicts() => CheckNameConflicts(ProduceComponentNameIntersectionEvents);

	private Task CheckFunctionBlockNameConflicts() => CheckNameConflicts(ProduceComponentNameIntersectionEvents);

	/// <summary>
	/// Skips the lookups when the old and new names are equal ignoring case, for example Pump to
	/// PUMP. Otherwise it loads the UIds that hold the new name, then those that hold the old name,
	/// across all three repositories, and hands both lists to the producer before continuing. A
	/// program and a function with the same name therefore count as an intersection.
	/// </summary>
	private Task CheckNameConflicts(Func<string, string, Urn, FList<Guid>, FList<Guid>, Task> produceEvents) =>
		_lastName
			.IfElse(
				lastName => string.Equals(lastName.Value, _context.NewName, StringComparison.OrdinalIgnoreCase),
				_ => ContinueSaga(),
				lastName =>
					LoadComponentUIdsByNameFromAllRepositories(_context.NewName).Then(componentsWithNewName =>
					LoadComponentUIdsByNameFromAllRepositories(lastName.Value).Then(componentsWithOldName =>
						produceEvents(lastName.Value, _context.NewName, _senderPluginUrn.Unwrap(),
									  componentsWithNewName, componentsWithOldName)))
						.Then(ContinueSaga))
			.Ignore();

	/// <summary>
	/// Asks all three repositories for UIds with the given name and joins the answers in program,
	/// function, function block order, treating a null answer as empty. Example: one program, a
	/// null answer from functions and two function blocks give a list of three UIds.
	/// </summary>
	private async Task<FList<Guid>> LoadComponentUIdsByNameFromAllRepositories(string componentName)
	{
		return await Prelude
			.Lift(
				(programUids, functionUIds, functionBlockUids) =>
					(programUids ?? FList.CreateRange<Guid>())
						.Concat(functionUIds ?? FList.CreateRange<Guid>())
						.Concat(functionBlockUids ?? FList.CreateRange<Guid>()).ToFList(),
				_programRepository.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
				_functionRepo.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)),
				_functionBlockRepo.Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName)));
	}

	/// <summary>
	/// Gives the validation producer a NameIntersectionProgramEventProducer as its inner producer;
	/// only that inner producer is given the old name.
	/// </summary>
	private Task ProduceProgramNameIntersectionEvents(
		string oldName,
		string newName,
		Urn senderPluginUrn,
		FList<Guid> componentUIdsWithNewName,
		FList<Guid> componentUIdsWithOldName)
	{
		return new NameIntersectionValidationEventProducer(
				_context.ComponentUId,
				newName,
				senderPluginUrn,
				_componentValidationThrottle,
				_presenterManager,
				new NameIntersectionProgramEventProducer(
					_context.ComponentUId,
					oldName,
					newName,
					senderPluginUrn,
					_eventHandler))
				.Produce(componentUIdsWithNewName, componentUIdsWithOldName);
	}

	/// <summary>
	/// Discards the old name, and only the validation producer runs for functions and function
	/// blocks.
	/// </summary>
	private Task ProduceComponentNameIntersectionEvents(
		string _,
		string newName,
		Urn senderPluginUrn,
		FList<Guid> componentUIdsWithNewName,
		FList<Guid> componentUIdsWithOldName)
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
	/// Reads the saved state of the renamed snapshot, sends the rename result and only then sets
	/// the committed flag, so a failure before the send still reports through the return channel.
	/// </summary>
	private Task CommitSuccessProgramRename() =>
		Task.CompletedTask
			.Then(() => _serializeAgent.Ask<bool>(new HasProgramBeenSaved(_updatedProgramSnapshot.Unwrap())))
				.Then(isSaved => _hasComponentBeenSaved = isSaved)
			.Then(SendRenameResult)
			.Then(() => _renameWasCommited = true)
			.Then(ContinueSaga);

	/// <summary>
	/// Function counterpart of CommitSuccessProgramRename, with the same ordering.
	/// </summary>
	private Task CommitSuccessFunctionRename() =>
		Task.CompletedTask
			.Then(() => _serializeAgent.Ask<bool>(new HasFunctionBeenSaved(_updatedFunctionSnapshot.Unwrap())))
				.Then(isSaved => _hasComponentBeenSaved = isSaved)
			.Then(SendRenameResult)
			.Then(() => _renameWasCommited = true)
			.Then(ContinueSaga);

	/// <summary>
	/// Function block counterpart of CommitSuccessProgramRename, with the same ordering.
	/// </summary>
	private Task CommitSuccessFunctionBlockRename() =>
		Task.CompletedTask
			.Then(() => _serializeAgent.Ask<bool>(new HasFunctionBlockBeenSaved(_updatedFunctionBlockSnapshot.Unwrap())))
				.Then(isSaved => _hasComponentBeenSaved = isSaved)
			.Then(SendRenameResult)
			.Then(() => _renameWasCommited = true)
			.Then(ContinueSaga);

	/// <summary>
	/// Requests diagnostics for the new source file name; the diagnostics that come back go to
	/// Handle.
	/// </summary>
	private Task RequestDiagnostics() =>
		_updateDiagnosticService.Send(new RequestDiagnostics(
			_newName.Unwrap().GetSourceCodeFileName(),
			diagnostics => Handle(diagnostics),
			ContinueSaga));

	/// <summary>
	/// Forwards the diagnostics to the validation throttle, tagged with the plugin URN and
	/// component UId, and to the open editor if there is one, then continues.
	/// </summary>
	private Task Handle(FList<DiagnosticData> diagnostics)
	{
		return Prelude.Some()
				.Tap(_ =>
					_componentValidationThrottle
						.Send(
							new RequestDiagnosticResult(
								_senderPluginUrn.Unwrap(),
								_context.ComponentUId,
								diagnostics)))
				.Tap(_ =>
					_editorPresenter
						.Map(presenter =>
							presenter.Send(new UpdateDiagnostics(diagnostics))))
			.MatchAll(ContinueSaga);
	}

	/// <summary>
	/// Called by the transactional handler registered in the rename steps; if several events are
	/// raised, only the last is kept, with the plugin URN fixed at registration.
	/// </summary>
	private void Handle(
		Domain.Events.NameMismatchWithFileNameFixed ev,
		Urn senderPluginUrn)
	{
		_outsideNameMismatchEvent =
			new ComponentNameMismatchWithFileNameFixedEvent
			{
				SenderPluginUrn = senderPluginUrn,
				ComponentUId = ev.ComponentUId
			};
	}

	/// <summary>
	/// Completion only finishes the header, since the commit step has already sent the result.
	/// </summary>
	protected override Task OnSagaCompleted() =>
		Task.CompletedTask.Then(_context.Header.Complete);

	/// <summary>
	/// A rejection with a user error sends that error. Otherwise the name was unchanged, so it
	/// sends a normal rename result using the saved flag fetched in the check step. The header is
	/// completed in both cases.
	/// </summary>
	protected override Task OnSagaRejected() =>
		_userError.IfNone(SendRenameResult)
			.Tap(async errorResult => await _context.ReturnChannel.Send(errorResult))
			.Then(() => _context.Header.Complete());

	/// <summary>
	/// Before the commit no result has been sent, so the failure goes back as a SystemErrorResult;
	/// after the commit the exception goes to the error handler instead. A missing reason is
	/// replaced by a new InvalidOperationException.
	/// </summary>
	protected override Task OnSagaFailed() =>
		Prelude
			.Some()
			.Where(_ => !_renameWasCommited)
			.Map(async _ => await _context.ReturnChannel.Send(new SystemErrorResult(_failureReason.GetOrElse(() => new InvalidOperationException()))))
			.GetOrElse(() => _errorHandler.Send(_failureReason.GetOrElse(() => new InvalidOperationException())))
			.Then(() => _context.Header.Complete());

	/// <summary>
	/// Sends the recorded reason as a system error after the rollbacks finish; the Unwrap relies on
	/// every compensating path recording a reason first.
	/// </summary>
	protected override Task OnCompensationCompleted() =>
		_context.ReturnChannel.Send(new SystemErrorResult(_failureReason.Unwrap()))
			.AsTask()
			.Then(() => _context.Header.Complete());

	/// <summary>
	/// Reports the compensation failure to the error handler and also returns the original reason
	/// through the return channel; the step name is not used.
	/// </summary>
	protected override Task OnCompensationFailed(string stepName) =>
		_errorHandler.Send(new InvalidOperationException(Resources.CompensationFailed))
			.Then(() => _context.ReturnChannel.Send(new SystemErrorResult(_failureReason.Unwrap())))
			.Then(() => _context.Header.Complete());

	/// <summary>
	/// Builds the result from the new name: its value, a single source code file name, and
	/// HasUnsavedChanges as the inverse of the saved flag. Example: a saved flag of true gives
	/// HasUnsavedChanges false.
	/// </summary>
	private Task SendRenameResult() =>
		Task.CompletedTask
			.Then(() => _newName.Unwrap())
			.Then(newName => _context.ReturnChannel
				.Send(new RenameComponentResult
				{
					ComponentUId = _context.ComponentUId,
					NewName = newName.Value,
					FileNames =
						ImmutableArray.Create(newName.GetSourceCodeFileName()),
					HasUnsavedChanges = !_hasComponentBeenSaved.Unwrap()
				}));
}
