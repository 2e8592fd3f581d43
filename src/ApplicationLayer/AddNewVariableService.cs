/*
 * Adds a new variable to a program. It looks up the bool type, then asks the program repository to
 * update the program by component UId. The update callback picks a unique VAR_-prefixed name,
 * executes an AddVariable command on the program, and then notifies the caller's presenter and the
 * event handler together.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Messages.VariableEditorPresenter;
using StEditor.Application.Messages.VariableTypeRepository;
using LoadVariableTypeByName = StEditor.Application.Messages.VariableTypeRepository.LoadVariableTypeByName;
using AddNewVariable = StEditor.Application.Messages.VariableEditorPresenter.AddNewVariable;

namespace StEditor.Application.ApplicationLayer
{
    internal class AddNewVariableService : IAddNewVariableService
    {
        /// <summary>
        /// Every new variable gets this type. If the type repository has no entry for it, Handle
        /// throws InvalidOperationException and nothing is added.
        /// </summary>
        private const string DefaultTypeName = "bool";
        private readonly IRepositoryAgent<Program> _programCodeRepository;
        private readonly IGenerateUniqueVariableNameService _generateUniqueVariableNameService;
        private readonly IEventHandler _eventHandler;
        private readonly IReplyAgent _variableTypeRepository;

        public AddNewVariableService(IRepositoryAgent<Program> programCodeRepository, IGenerateUniqueVariableNameService generateUniqueVariableNameService,
                                     [InjectAgent(InjectingAgentType.VariableTypeRepository)] IReplyAgent variableTypeRepository, IEventHandler eventHandler)
        {
            _programCodeRepository = programCodeRepository;
            _generateUniqueVariableNameService = generateUniqueVariableNameService;
            _eventHandler = eventHandler;
            _variableTypeRepository = variableTypeRepository;
        }

        public Task Handle(AddNewVariableByComponentUId c)
        {
            return _variableTypeRepository.Ask<VariableType>(new LoadVariableTypeByName(DefaultTypeName))
                .AsOption()
                .Match(
                    defaultType => _programCodeRepository.Send(new UpdateProgramByComponentUId(c.ComponentUId, programCode => UpdateProgramCode(programCode, defaultType, c.Presenter))),
                    () => { throw new InvalidOperationException(); }
                );
        }

        private Task UpdateProgramCode(Program program, VariableType defaultType, IAgent presenter)
        {
            // Var converted to a string and uppercased gives VAR. It is used as the variable's
            // scope and, with an underscore appended, as the name template.
            var scope = VariableScopeEnum.Var.ToString().ToUpperInvariant();
            var variableProperties = string.Empty;
            var uid = Guid.NewGuid();
            var nameTemplate = $"{scope}_";
            // The name is generated from all existing variable names before AddVariable runs, so
            // it is checked against the program's variables as they stood before the addition.
            var variableName = _generateUniqueVariableNameService.GenerateByTemplateName(nameTemplate, program.GetAllVariableNames());
            program.Execute(new AddVariable(new Variable(uid, variableName, new VariableScope(scope), defaultType.Name, new VariableProperty(variableProperties), string.Empty, null)));
            // Both notifications go out concurrently with the same UId, name and type. The event
            // also carries the program's component name.
            return Task.WhenAll(
                presenter.Send(new AddNewVariable(uid, variableName, defaultType.Name, string.Empty, scope, variableProperties, null)),
                _eventHandler.Send(new VariableAddedEvent(Constants.ProgramPluginName, uid, variableName, defaultType.Name, program.ComponentName.Value)));
        }
    }
}
