/*
 * Restores a program, function or function block to its latest saved snapshot from the event
 * store, then publishes the domain events that the restore recorded. Each public method sends its
 * repository an update message whose callback fetches the snapshot, throws
 * InvalidOperationException if none exists, and executes rollback commands on the entity. Handlers
 * are then chained on the shared IDomainHandlers and asked to send every event recorded on the
 * entity, turning them into editor events and, for renames, serializer file-rename messages.
 * Programs also reconcile variables by unique id and revalidate changed ones against variable
 * types loaded up front.
 */
using FunctionalProgramming;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Messages;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Messages.EventStore;
using static FunctionalProgramming.Prelude;
using ProgramCodeRepository = AgentModel.IRepositoryAgent<StEditor.Application.Domain.ProgramCode.Program>;
using FunctionRepository = AgentModel.IRepositoryAgent<StEditor.Application.Domain.Function.Function>;
using FunctionBlockRepository = AgentModel.IRepositoryAgent<StEditor.Application.Domain.FunctionBlock.FunctionBlock>;
using ISerializer = AgentModel.Contract.IAgent<StEditor.Application.Messages.ISerializerMessage>;
using IValidateVariablesService = StEditor.Application.Domain.IValidateVariablesService;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Functions and function blocks only get their name and file name restored, while programs also
/// get their variables restored.
/// </summary>
internal class RollbackComponentChangesService : IRollbackComponentChangesService
{
    /// <summary>
    /// Receives only the exceptions raised while revalidating program variables during a rollback.
    /// </summary>
    private readonly IAgent<Exception> _errorHandler;
    private readonly ProgramCodeRepository _programCodeRepository;
    private readonly FunctionRepository _functionRepository;
    private readonly FunctionBlockRepository _functionBlockRepository;
    private readonly ISerializer _serializer;
    /// <summary>
    /// Asked for all variable types before a program rollback, because the VariableChanged handler
    /// needs them to validate the restored code.
    /// </summary>
    private readonly IReplyAgent _variableTypeRepository;
    private readonly IEventStore _eventStore;
    private readonly IDomainHandlers _domainHandlers;
    private readonly IEventHandler _eventHandler;
    private readonly IValidateVariablesService _validateVariablesService;

    public RollbackComponentChangesService(
        IAgent<Exception> errorHandler,
        ProgramCodeRepository programCodeRepository, FunctionRepository functionRepository,
        FunctionBlockRepository functionBlockRepository,
        IEventStore eventStore,
        IDomainHandlers domainHandlers,
        IEventHandler eventHandler,
        [InjectAgent(InjectingAgentType.VariableTypeRepository)]
        IReplyAgent variableTypeRepository,
        IValidateVariablesService validateVariablesService,
        ISerializer serializer)
    {
        _errorHandler = errorHandler;
        _programCodeRepository = programCodeRepository;
        _eventStore = eventStore;
        _domainHandlers = domainHandlers;
        _eventHandler = eventHandler;
        _variableTypeRepository = variableTypeRepository;
        _validateVariablesService = validateVariablesService;
        _functionRepository = functionRepository;
        _functionBlockRepository = functionBlockRepository;
        _serializer = serializer;
    }
    
    /// <summary>
    /// Variable types are fetched before the repository update is sent, so a missing reply throws
    /// before the program is touched. Inside the callback, the rollback commands run first and
    /// record events, and handlers are registered only afterwards. SendAllRecordedEvents then
    /// dispatches the recorded name and variable changes through those handlers.
    /// </summary>
    public Task RollbackProgramBy(Guid componentUId) =>
        _variableTypeRepository
            .Ask<IEnumerable<VariableType>>(new LoadAllVariableTypes())
            .AsOption()
            .IfNone(() => throw new InvalidOperationException())
            .Tap(variableTypes =>
                _programCodeRepository.Send(new Messages.ProgramCodeRepository.UpdateProgramByComponentUId(componentUId, code =>
                    _eventStore.Ask<ProgramSnapshot>(new GetLatestSnapshot(code.UniqueId.ToString()))
                        .AsOption()
                        .IfNone(() => throw new InvalidOperationException())
                        .Tap(lastSavedSnapshot =>
                        {
                            // Restores the name and the variables, so any events recorded here are
                            // dispatched by the handler chain built below.
                            RollbackProgramCode(code, lastSavedSnapshot);
                        })
                        .Map(lastSavedSnapshot => _domainHandlers
                            .RegisterHandler<VariableAdded>(Handle)
                            .AddHandler<VariableRemoved>(Handle, _domainHandlers)
                            .AddHandler<VariableChanged>(async ev =>
                            {
                                // Validates the whole program as it stands after the rollback,
                                // once per VariableChanged event, so each event sees the restored
                                // set of variables.
                                var validationResult = _validateVariablesService.ValidateBy(code, variableTypes);
                                // A failed validation is forwarded to the error handler and
                                // replaced by an empty error list, so the variable is then
                                // reported as valid.
                                var errors = await validationResult.Match(
                                    result => Task.FromResult(result),
                                    ex => TaskEx.Pure(_errorHandler.Send(ex), Enumerable.Empty<ProgramCodeError>()));
                                // The validity flag in the outgoing event is derived from these
                                // errors by IsVariableInvalid.
                                await Handle(ev, errors);
                            }, _domainHandlers)
                            .AddHandler<ProgramRenamed>(ev =>
                                Handle(ev, lastSavedSnapshot.FileName), _domainHandlers))
                        .Tap(handler => handler.SendAllRecordedEvents(code)))))
            .Ignore();

    /// <summary>
    /// Only the name is rolled back. If the current name equals the snapshot name ignoring case,
    /// nothing is executed, no handler is registered and no events are sent.
    /// </summary>
    public Task RollbackFunctionBy(Guid componentUId) =>
        _functionRepository
            .Send(new Messages.FunctionRepository.UpdateFunctionByComponentUId(componentUId, function =>
                _eventStore.Ask<FunctionSnapshot>(new GetLatestSnapshot(function.UniqueId.ToString()))
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(lastSavedSnapshot =>
                {
                    // The file name template is read in Map before the Rename runs in Tap, so
                    // oldFileName holds the pre-rollback file name that the serializer must rename
                    // from.
                    return Some(Unit.Default)
                        .Where(_ =>
                            !string.Equals(function.Name, lastSavedSnapshot.Name, StringComparison.OrdinalIgnoreCase))
                        .Map(_ => function.FileNameTemplate)
                        .Tap(_ =>
                        {
                            // Executing Rename records FunctionRenamed, which the handler
                            // registered next reacts to once SendAllRecordedEvents runs.
                            function.Execute(new Rename(lastSavedSnapshot.Name, lastSavedSnapshot.FileName));
                        })
                        .Map(oldFileName => _domainHandlers.RegisterHandler<FunctionRenamed>(async ev =>
                        {
                            // The file rename and the name-change notification are started
                            // together, and the handler finishes only when both complete.
                            await Task.WhenAll(
                                _serializer.Send(
                                    new RenameFunctionFile(oldFileName,
                                        lastSavedSnapshot.FileName,
                                        function.UniqueId)),
                                _eventHandler.Send(new FunctionNameChangedEvent
                                {
                                    NewName = ev.NewName,
                                    NewFileNames = ImmutableArray.Create(GenerateFileName(lastSavedSnapshot.FileName)),
                                    ComponentUId = ev.ComponentUId,
                                    SenderPluginUrn = UniformResourceName.Urn.FromNss(Constants.FunctionPluginName)
                                }));
                        }))
                        .Tap(handler => handler.SendAllRecordedEvents(function));
                })
                .Ignore()));

    /// <summary>
    /// Follows the same steps as RollbackFunctionBy, using function block messages, events and
    /// plugin name.
    /// </summary>
    public Task RollbackFunctionBlockBy(Guid componentUId) =>
        _functionBlockRepository
            .Send(new Messages.FunctionBlockRepository.UpdateFunctionBlockByComponentUId(componentUId, functionBlock =>
                _eventStore.Ask<FunctionBlockSnapshot>(new GetLatestSnapshot(functionBlock.UniqueId.ToString()))
                    .AsOption()
                    .IfNone(() => throw new InvalidOperationException())
                    .Tap(lastSavedSnapshot =>
                    {
                        // The comparison ignores case, so "Motor" versus "motor" triggers no
                        // rename and no file operation.
                        return Some(Unit.Default)
                            .Where(_ =>
                                !string.Equals(functionBlock.Name, lastSavedSnapshot.Name, StringComparison.OrdinalIgnoreCase))
                            .Map(_ => functionBlock.FileNameTemplate)
                            .Tap(_ =>
                            {
                                // The old template was already captured by the preceding Map,
                                // before this command can change it.
                                functionBlock.Execute(new Rename(lastSavedSnapshot.Name, lastSavedSnapshot.FileName));
                            })
                            .Map(oldFileName => _domainHandlers.RegisterHandler<FunctionBlockRenamed>(async ev =>
                            {
                                // The new file name sent in the event is the snapshot file name
                                // with its extension replaced by "st".
                                await Task.WhenAll(
                                    _serializer.Send(
                                        new RenameFunctionBlockFile(oldFileName,
                                            lastSavedSnapshot.FileName,
                                            functionBlock.UniqueId)),
                                    _eventHandler.Send(new FunctionBlockNameChangedEvent
                                    {
                                        NewName = ev.NewName,
                                        NewFileNames = ImmutableArray.Create(GenerateFileName(lastSavedSnapshot.FileName)),
                                        ComponentUId = ev.ComponentUId,
                                        SenderPluginUrn = UniformResourceName.Urn.FromNss(Constants.FunctionBlockPluginName)
                                    }));
                            }))
                            .Tap(handler => handler.SendAllRecordedEvents(functionBlock));
                    })
                    .Ignore()));

    /// <summary>
    /// Executes commands directly on the program. No events are sent here, because the caller
    /// dispatches whatever these commands record.
    /// </summary>
    private void RollbackProgramCode(Program program, ProgramSnapshot lastSavedSnapshot)
    {
        // The serializer is told to rename the file before Rename executes, so
        // program.FileNameTemplate still holds the current, pre-rollback template.
        Some(Unit.Default)
            .Where(_ =>
                !string.Equals(program.Name, lastSavedSnapshot.Name, StringComparison.OrdinalIgnoreCase))
            .Tap(_ => _serializer
                .Send(new RenameProgramFile(program.FileNameTemplate,
                    lastSavedSnapshot.FileName,
                    program.UniqueId)))
            .Tap(_ =>
            {
                program.Execute(new Rename(lastSavedSnapshot.Name, lastSavedSnapshot.FileName));
            })
            .MatchAll(() =>
            {
                // MatchAll runs this body whether or not the name was restored, so the variables
                // are rolled back as well.
                Some(Unit.Default)
                    .Map(_ => (
                        program.GetAllVariables().ToDictionary(v => v.UniqueId),
                        lastSavedSnapshot.Variables.ToDictionary(v => v.UniqueId)))
                    .Tap(tuple =>
                    {
                        // Walks the union of current and snapshot variable ids. For example, if
                        // the current ids are {A,B} and the snapshot ids are {B,C}, A is removed,
                        // C is re-added and B is changed only if it differs. ToDictionary throws
                        // if either side holds a duplicate unique id.
                        tuple.Item1.Keys
                            .Union(tuple.Item2.Keys)
                            .ForEach(variableId =>
                            {
                                // Looked up first, because both branches below depend on whether
                                // the snapshot has this id.
                                var existsOnLastSavedState =
                                    tuple.Item2.TryGetValue(variableId, out var variableOnLastSavedState);

                                // An id missing from the program can only have come from the
                                // snapshot keys.
                                if (!tuple.Item1.TryGetValue(variableId, out var existingVariable))
                                {
                                    // The variable is rebuilt from the snapshot entry through the
                                    // Variable constructor instead of reusing the snapshot object.
                                    if (existsOnLastSavedState)
                                        program.Execute(
                                            new AddVariable(new Variable(variableOnLastSavedState!)));
                                }
                                else
                                {
                                    // Present now but absent in the snapshot, so the variable was
                                    // added after the last save and is removed.
                                    if (!existsOnLastSavedState)
                                        program.Execute(new RemoveVariable(variableId));
                                    else if (existsOnLastSavedState
                                             && !existingVariable.Equals(variableOnLastSavedState))
                                    {
                                        // All fields are overwritten from the snapshot, so a
                                        // single difference restores the whole variable. Variables
                                        // that are equal issue no command and record no event.
                                        program.Execute(new ChangeVariableByUId(variableOnLastSavedState!.UniqueId,
                                            variableOnLastSavedState!.Name, variableOnLastSavedState!.TypeName,
                                            variableOnLastSavedState!.Comment, variableOnLastSavedState!.Scope,
                                            variableOnLastSavedState!.Property,
                                            variableOnLastSavedState!.DefaultValue));
                                    }
                                }
                            });
                    })
                    .Ignore();
            });
    }

    /// <summary>
    /// Replaces the extension or appends one, so "Main.tpl" and "Main" both become "Main.st".
    /// </summary>
    private static string GenerateFileName(string templateFileName) =>
        Path.ChangeExtension(templateFileName, "st");

    /// <summary>
    /// Reports a restored program variable under the program plugin name. The returned task of Send
    /// is not used.
    /// </summary>
    private void Handle(VariableAdded ev)
    {
        _eventHandler.Send(new VariableAddedEvent(Constants.ProgramPluginName, ev.VariableUId, ev.Name, ev.TypeName,
            ev.ProgramName));
    }
        
    /// <summary>
    /// A null error list counts as empty, which makes the variable valid. The event carries the
    /// negation of IsVariableInvalid.
    /// </summary>
    private Task Handle(VariableChanged ev, IEnumerable<ProgramCodeError> validationErrors)
    {
        return _eventHandler.Send(new VariableChangedEvent(Constants.ProgramPluginName, ev.VariableUId, ev.Name,
            ev.TypeName, !IsVariableInvalid(ev.VariableUId, (validationErrors ?? Array.Empty<ProgramCodeError>()).ToArray()), ev.ProgramName));
    }

    /// <summary>
    /// Reports a variable removed by the rollback, identified by its unique id and the owning
    /// component id.
    /// </summary>
    private void Handle(VariableRemoved ev)
    {
        _eventHandler.Send(new VariableRemovedEvent(Constants.ProgramPluginName, ev.VariableUId, ev.ComponentUId));
    }

    /// <summary>
    /// The file name comes from the snapshot captured by the caller, not from the event, so it
    /// matches the restored name.
    /// </summary>
    private Task Handle(ProgramRenamed ev, string fileName)
    {
        return _eventHandler.Send(new ProgramNameChangedEvent
        {
            OldName = ev.OldName,
            NewFileNames = ImmutableArray.Create(GenerateFileName(fileName)),
            NewName = ev.NewName,
            ComponentUId = ev.ComponentUId,
            SenderPluginUrn = UniformResourceName.Urn.FromNss(Constants.ProgramPluginName)
        });
    }

    /// <summary>
    /// A variable is invalid if a VariableError names it directly or if it appears among the
    /// variables of a name-intersection error. Other error types are ignored.
    /// </summary>
    private static bool IsVariableInvalid(Guid variableUId, IReadOnlyCollection<ProgramCodeError> errors)
    {
        return errors.OfType<VariableError>().Any(error => error.VariableUId == variableUId) ||
               errors.OfType<VariableNamesIntersectionError>()
                   .Any(error => error.IntersectedVariableUIds.Contains(variableUId));
    }
}
