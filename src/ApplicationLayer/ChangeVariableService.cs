/*
 * Applies one variable edit to a program and then tells the rest of the editor what changed.
 * Handle loads all variable types first, then hands the program repository an update callback. The
 * callback edits the program, revalidates every variable against those types and fans out
 * notifications. The presenter in the command gets the full error list, and the event handler gets
 * one event per variable whose validity may have changed. Validation exceptions go to the error
 * handler instead.
 */
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Messages;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Messages.VariableTypeRepository;
using LoadAllVariableTypes = StEditor.Application.Messages.VariableTypeRepository.LoadAllVariableTypes;

namespace StEditor.Application.ApplicationLayer;

internal sealed class ChangeVariableService : IChangeVariableService
{
    private readonly IRepositoryAgent<Domain.ProgramCode.Program> _programCodeRepository;
    private readonly IReplyAgent _variableTypeRepository;
    private readonly IEventHandler _eventHandler;
    private readonly IValidateVariablesService _validateVariablesService;
    private readonly IAgent<Exception> _errorHandler;
        
    public ChangeVariableService(IRepositoryAgent<Domain.ProgramCode.Program> programCodeRepository,
        [InjectAgent(InjectingAgentType.VariableTypeRepository)] IReplyAgent variableTypeRepository,
        IEventHandler eventHandler,
        IValidateVariablesService validateVariablesService,
        IAgent<Exception> errorHandler)
    {
        _programCodeRepository = programCodeRepository;
        _variableTypeRepository = variableTypeRepository;
        _eventHandler = eventHandler;
        _validateVariablesService = validateVariablesService;
        _errorHandler = errorHandler;
    }

    /// <summary>
    /// Fails with InvalidOperationException when the variable type reply yields no value, so the
    /// program is never edited without types to validate against.
    /// </summary>
    public Task Handle(ChangeVariableByUId command)
    {
        return _variableTypeRepository
            .Ask<IEnumerable<VariableType>>(new LoadAllVariableTypes())
            .AsOption()
            .Match(
                async variableTypes =>
                {
                    // The edit, the validation and the notifications all run inside the
                    // repository's update callback, on the program instance it passes in.
                    await _programCodeRepository.Send(new UpdateProgramByComponentUId(
                        command.ComponentUId,
                        code => UpdateProgramCode(code, variableTypes, command)));
                },
                () => { throw new InvalidOperationException(); });
    }

    private Task UpdateProgramCode(Domain.ProgramCode.Program program, IEnumerable<VariableType> variableTypes,
        ChangeVariableByUId command)
    {
        program.Execute(new Domain.ProgramCode.Commands.ChangeVariableByUId(
            command.VariableUId,
            command.VariableName,
            command.VariableTypeName,
            command.Comment,
            new VariableScope(command.VariableScope),
            new VariableProperty(command.VariableProperty),
            string.IsNullOrWhiteSpace(command.DefaultValue) ? null : command.DefaultValue));
            
        // Every variable is validated, not just the edited one, because a changed name can create
        // or remove name clashes with others. On an exception, only the error handler is told and
        // no notification is sent.
        return _validateVariablesService
            .ValidateBy(program, variableTypes)
            .Match(
                errors => NotifyOnVariableChanges(program, errors.ToArray(), command),
                ex => _errorHandler.Send(ex));
    }

    private async Task NotifyOnVariableChanges(
        Domain.ProgramCode.Program program,
        IReadOnlyCollection<ProgramCodeError> errors, 
        ChangeVariableByUId command)
    {
        // Materialized once so that all three notifications read the same variable list.
        var variables = program
            .GetAllVariables()
            .ToList();

        // The three notifications run concurrently, and the method completes only when all of them
        // have finished.
        await Task.WhenAll(
            command.Presenter.Send(new UpdateErrors([.. Translator.To(errors)])),
            NotifyChangedVariable(),
            NotifyVariablesWithChangedValidity());

        async Task NotifyChangedVariable()
        {
            var variable = variables
                .SingleOrDefault(variable => variable.UniqueId == command.VariableUId);
                
            // If the edited variable is no longer found, no event is sent for it. SingleOrDefault
            // throws if two variables share the UId.
            if (variable is not null)
                await _eventHandler.Send(new VariableChangedEvent(
                    Constants.ProgramPluginName,
                    command.VariableUId,
                    variable.Name,
                    variable.TypeName,
                    Valid(command.VariableUId),
                    program.ComponentName.Value));
        }

        async Task NotifyVariablesWithChangedValidity()
        {
            // UIds of every variable the new validation flags, either directly or as part of a
            // name clash. Distinct stops a variable named in several errors from counting twice.
            var variablesInErrors = errors
                .OfType<Domain.ProgramCode.Errors.VariableError>()
                .Select(error => error.VariableUId)
                .Concat(errors.OfType<VariableNamesIntersectionError>().SelectMany(error => error.IntersectedVariableUIds))
                .Distinct()
                .ToList();
                
            // The symmetric difference between the variables the caller reported as erroneous and
            // those erroneous now, minus the edited variable, which NotifyChangedVariable already
            // covers. For example, before {A, B}, now {B, C} and edited A give {A, C}, and
            // removing A leaves {C}.
            var changingVariables = command
                .VariableWithErrorUIds
                .Except(variablesInErrors)
                .Concat(variablesInErrors.Except(command.VariableWithErrorUIds))
                .Except([command.VariableUId]);
                
            foreach (var snapshot in variables.Where(snapshot => changingVariables.Contains(snapshot.UniqueId)))
                await _eventHandler.Send(new VariableChangedEvent(
                    Constants.ProgramPluginName,
                    snapshot.UniqueId,
                    snapshot.Name,
                    snapshot.TypeName,
                    Valid(snapshot.UniqueId),
                    program.ComponentName.Value));
        }

        // A variable is valid only if no VariableError names it and no name-clash error includes
        // it.
        bool Valid(Guid variableUId) =>
            !errors.OfType<Domain.ProgramCode.Errors.VariableError>().Any(error => error.VariableUId == variableUId) &&
            !errors
                .OfType<VariableNamesIntersectionError>()
                .Any(error => error.IntersectedVariableUIds.Contains(variableUId));
    }
}
