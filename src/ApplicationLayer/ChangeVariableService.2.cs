/*
 * Applies a variable edit to a program and publishes what changed as a result. Handle first loads
 * all variable types, then gives the program repository a callback that changes the program,
 * validates it against those types and sends the notifications. Error state is compared against
 * the UIds the command lists as already in error, so a variable other than the edited one gets an
 * event only when its error status flipped.
 */
#nullable enable

namespace StEditor.Application.ApplicationLayer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using AgentModel;
    using AgentModel.Contract;
    using EditorModule.Messages.Events;
    using EditorModule.MessageSystem;
    using FunctionalProgramming;
    using Messages;
    using Messages.ProgramCodeRepository;
    using StEditor.Application.Domain;
    using StEditor.Application.Domain.ProgramCode;
    using StEditor.Application.Domain.ProgramCode.Errors;

    internal sealed class ChangeVariableService : IChangeVariableService
    {
        private readonly IRepositoryAgent<Program> _programCodeRepository;
        private readonly IReplyAgent _variableTypeRepository;
        private readonly IEventHandler _eventHandler;
        private readonly IValidateVariablesService _validateVariablesService;
        private readonly IAgent<Exception> _errorHandler;

        public ChangeVariableService(
            IRepositoryAgent<Program> programCodeRepository,
            [InjectAgent(InjectingAgentType.VariableTypeRepository)]
            IReplyAgent variableTypeRepository,
            IEventHandler eventHandler,
            IValidateVariablesService validateVariablesService,
            IAgent<Exception> errorHandler)
        {
            this._programCodeRepository = programCodeRepository;
            this._variableTypeRepository = variableTypeRepository;
            this._eventHandler = eventHandler;
            this._validateVariablesService = validateVariablesService;
            this._errorHandler = errorHandler;
        }

        /// <summary>
        /// Variable types are fetched before the update is queued because validation inside the
        /// repository callback needs them. If the reply yields no value, InvalidOperationException
        /// is thrown and no update is sent.
        /// </summary>
        public Task Handle(ChangeVariableByUId command)
        {
            return this._variableTypeRepository.Ask<IEnumerable<VariableType>>(new LoadAllVariableTypes())
                .AsOption()
                .Match(
                    variableTypes => this._programCodeRepository.Send(
                        new UpdateProgramByComponentUId(
                            command.ComponentUId,
                            code => this.UpdateProgramCode(
                                code,
                                variableTypes,
                                command),
                            null)),
                    () => throw new InvalidOperationException());
        }

        private Task UpdateProgramCode(Program program, IEnumerable<VariableType> variableTypes, ChangeVariableByUId command)
        {
            // Runs the domain command of the same name on the program the repository passes in. A
            // null, empty or whitespace-only default value is passed on as null rather than as
            // text.
            program.Execute(
                new Domain.ProgramCode.Commands.ChangeVariableByUId(
                    command.VariableUId,
                    command.VariableName,
                    command.VariableTypeName,
                    command.Comment,
                    new VariableScope(command.VariableScope),
                    new VariableProperty(command.VariableProperty),
                    string.IsNullOrWhiteSpace(command.DefaultValue) ? null : command.DefaultValue));

            // Validation receives the whole program, so errors may concern variables other than
            // the edited one. An exception from validation goes to the error handler, and then
            // nothing is notified.
            return this._validateVariablesService.ValidateBy(program, variableTypes)
                .Match(
                    errors => this.NotifyOnVariableChanges(
                        program,
                        errors.ToArray(),
                        command),
                    ex => this._errorHandler.Send(ex));
        }

        private async Task NotifyOnVariableChanges(
            Program program,
            IReadOnlyCollection<ProgramCodeError> errors,
            ChangeVariableByUId command)
        {
            // Materialized once, so that all three notifications read the same variable list.
            var variables = program.GetAllVariables().ToList();

            // The three notifications run concurrently, and none of them uses another's result.
            await Task.WhenAll(
                command.Presenter.Send(
                    new Messages.UpdateErrors(
                        [.. errors.To()])),
                VariableWithNewUIdChangedWhenNoErrorsOccured(),
                VariablesWithErrorChangedWhenErrorsOccured());
            return;

            async Task VariablesWithErrorChangedWhenErrorsOccured()
            {
                var errorVariableUIds = command.VariableWithErrorUIds;
                var variableUIds = errors.OfType<VariableError>().Select(
                        error => error.VariableUId)
                    .Concat(
                        errors.OfType<VariableNamesIntersectionError>()
                            .SelectMany(
                                error => error.IntersectedVariableUIds))
                    .Distinct()
                    .ToList();

                // Symmetric difference of the old and new error sets, minus the edited variable,
                // which the other local function reports. Example: previously {A, B}, now {B, C},
                // edited C gives {A, C} minus C = {A}, so only A gets an event, and it is marked
                // as not in error.
                var changingVariables = variableUIds.Except(errorVariableUIds)
                    .Concat(errorVariableUIds.Except(variableUIds))
                    .Except(new []{command.VariableUId});

                // Events are awaited one at a time, in the order of the program's variable list.
                foreach (var snapshot in variables.Where(snapshot => changingVariables.Contains(snapshot.UniqueId)))
                {
                    await this._eventHandler.Send(
                        new VariableChangedEvent(
                            Constants.ProgramPluginName,
                            snapshot.UniqueId,
                            snapshot.Name,
                            snapshot.TypeName,
                            !IsVariableError(snapshot.UniqueId),
                            program.Name));
                }
            }

            async Task VariableWithNewUIdChangedWhenNoErrorsOccured()
            {
                // SingleOrDefault throws if two variables share the UId. If no variable has it, no
                // event is sent.
                var snapshot = variables.SingleOrDefault(variable => variable.UniqueId == command.VariableUId);
                if (snapshot is not null)
                {
                    // Unlike the loop above, the edited variable is reported even when its error
                    // state did not change.
                    await this._eventHandler.Send(
                        new VariableChangedEvent(
                            Constants.ProgramPluginName,
                            command.VariableUId,
                            snapshot.Name,
                            snapshot.TypeName,
                            !IsVariableError(command.VariableUId),
                            program.Name));
                }
            }

            // A variable counts as in error if it appears in any VariableError or in any
            // name-intersection error's UId list. Both event senders pass the negation of this
            // result.
            bool IsVariableError(Guid variableUId)
            {
                return errors.OfType<VariableError>().Any(error => error.VariableUId == variableUId) ||
                       errors.OfType<VariableNamesIntersectionError>()
                           .Any(error => error.IntersectedVariableUIds.Contains(variableUId));
            }
        }
    }
}
