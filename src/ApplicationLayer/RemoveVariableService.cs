/*
 * Removes a variable from a program and reports the outcome. The handler first loads all variable
 * types, then asks the program repository to update the program by component id. It passes a
 * callback that removes the variable, revalidates the remaining variables against those types and
 * informs the presenter. The presenter update is awaited before the VariableRemovedEvent is
 * published, and validation failures go to the error handler agent instead.
 */
namespace StEditor.Application.ApplicationLayer;

using System;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using System.Collections.Generic;
using PresenterOutMessages = Messages.VariableEditorPresenter;
using StEditor.Application.Messages;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain;
using EditorModule.Messages.Events;

internal sealed class RemoveVariableService : IRemoveVariableService
{
    private readonly IRepositoryAgent<Program> _programCodeRepository;
    private readonly IEventHandler _eventHandler;
    private readonly IReplyAgent _variableTypeRepository;
    private readonly IValidateVariablesService _validateVariablesService;
    private readonly IAgent<Exception> _errorHandler;

    public RemoveVariableService(
        IRepositoryAgent<Program> programCodeRepository,
        [InjectAgent(InjectingAgentType.VariableTypeRepository)]IReplyAgent variableTypeRepository,
        IEventHandler eventHandler, 
        IValidateVariablesService validateVariablesService,
        IAgent<Exception> errorHandler)
    {
        _programCodeRepository = programCodeRepository;
        _eventHandler = eventHandler;
        _validateVariablesService = validateVariablesService;
        _errorHandler = errorHandler;
        _variableTypeRepository = variableTypeRepository;
    }

    /// <summary>
    /// If the variable type query yields nothing, the handler throws InvalidOperationException
    /// without touching the program, so the types must be loadable before any removal.
    /// </summary>
    public Task Handle(PresenterOutMessages.RemoveVariableByUId command)
    {
        return _variableTypeRepository.Ask<IEnumerable<VariableType>>(new LoadAllVariableTypes())
            .AsOption()
            .Match(
                some: variableTypes => _programCodeRepository.Send(new StEditor.Application.Messages.ProgramCodeRepository.UpdateProgramByComponentUId(command.ComponentUId,
                    program => RemoveVariable(program, command.VariableUId, variableTypes, command.Presenter), null)),
                none: () => throw new InvalidOperationException());
    }

    /// <summary>
    /// Runs as the repository's update callback. The removal command executes before validation, so
    /// the reported errors describe the program without the variable.
    /// </summary>
    private Task RemoveVariable(Program program, Guid variableUId, IEnumerable<VariableType> variableTypes, IAgent presenter)
    {
        program.Execute(new Domain.ProgramCode.Commands.RemoveVariable(variableUId));
        
        return _validateVariablesService.ValidateBy(program, variableTypes)
            .Match(async errors =>
                {
                    // A null error set is sent as an empty one, so the presenter always receives a
                    // list. The event is published only after the presenter send completes.
                    await presenter.Send(new PresenterOutMessages.RemoveVariable(variableUId, Translator.To(errors ?? Array.Empty<Domain.ProgramCode.Errors.ProgramCodeError>())));
                    await _eventHandler.Send(new VariableRemovedEvent(Constants.ProgramPluginName, variableUId, program.ProgramComponentUId));
                },
                ex => _errorHandler.Send(ex));
    }
}
