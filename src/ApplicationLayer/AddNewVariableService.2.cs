/*
 * Adds a new variable with a default type to the program that owns a given component, then tells
 * the presenter and the editor's event system about it. Handle first asks the variable type
 * repository for the "bool" type and fails with InvalidOperationException if it is missing.
 * Otherwise it hands the program repository a callback, UpdateProgramCode, which receives the
 * program. The callback names the variable uniquely, adds it to the program, and sends both
 * notifications in parallel.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.ProgramCodeRepository;

namespace StEditor.Application.ApplicationLayer;

internal class AddNewVariableService : IAddNewVariableService
{
    /// <summary>
    /// Looked up by name in the variable type repository, so every variable added here starts with
    /// this type.
    /// </summary>
    private const string DefaultTypeName = "bool";
    private readonly IRepositoryAgent<Program> _programCodeRepository;
    private readonly IGenerateUniqueVariableNameService _generateUniqueVariableNameService;
    private readonly EditorModule.MessageSystem.IEventHandler _eventHandler;
    private readonly IReplyAgent _variableTypeRepository;

    public AddNewVariableService(IRepositoryAgent<Program> programCodeRepository,
        IGenerateUniqueVariableNameService generateUniqueVariableNameService,
        [InjectAgent(InjectingAgentType.VariableTypeRepository)]
        IReplyAgent variableTypeRepository,
        EditorModule.MessageSystem.IEventHandler eventHandler)
    {
        _programCodeRepository = programCodeRepository;
        _generateUniqueVariableNameService = generateUniqueVariableNameService;
        _eventHandler = eventHandler;
        _variableTypeRepository = variableTypeRepository;
    }

    public Task Handle(AddNewVariableByComponentUId c)
    {
        // If no type comes back, the Match none branch throws InvalidOperationException, so no
        // update is sent to the program repository.
        var getVariableTypeResult = _variableTypeRepository.Ask<VariableType>(new LoadVariableTypeByName(DefaultTypeName)).AsOption()
            .Match(defaultType =>
                {
                    // The program is not changed here: the repository receives a callback that is
                    // given the program owning the component and makes the change.
                    return _programCodeRepository.Send(new UpdateProgramByComponentUId(
                        c.ComponentUId,
                        programCode => UpdateProgramCode(programCode, defaultType, c.Presenter)
                    ));
                },
                () =>  throw new InvalidOperationException()
            );

        return getVariableTypeResult;
    }

    private Task UpdateProgramCode(Program program, VariableType defaultType, IAgent presenter)
    {
        // The enum member Var, upper-cased, gives "VAR", the scope string that is stored on the
        // variable and also sent to the presenter.
        string scopeName = VariableScopeEnum.Var.ToString().ToUpperInvariant();
        var variableDeclaration = String.Empty;
        var variableUId = Guid.NewGuid();
        // Existing names are passed in so the generated name, built from the "VAR_" template, does
        // not clash with a variable already in the program.
        var variableName = _generateUniqueVariableNameService.GenerateByTemplateName("VAR_", program.GetAllVariableNames());

        // The program is changed before either notification, and both notifications carry the same
        // UId, name and type as the stored variable.
        program.Execute(new AddVariable(new Variable(
            variableUId, 
            variableName,             
            new (scopeName),
            defaultType.Name,
            new(variableDeclaration),
            string.Empty,
            null!)));

        // Both sends start at once; the returned task completes when both have finished and faults
        // if either one faults.
        return Task.WhenAll
        (
            presenter.Send(new AddNewVariable(variableUId, variableName, defaultType.Name, string.Empty, scopeName, variableDeclaration, null)),
            _eventHandler.Send(new EditorModule.Messages.Events.VariableAddedEvent(Constants.ProgramPluginName, variableUId, variableName, defaultType.Name, program.Name))
        );
    }
}
