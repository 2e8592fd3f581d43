/*
 * Keeps the programs of the session in memory, keyed by ProgramComponentUId: creates, updates
 * (by component UId or by the program's own UniqueId), loads and removes them; removing raises
 * ProgramRemoved to the caller's handler.
 */
using AgentModel;
using AgentModel.Contract;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages.ProgramCodeRepository;

namespace StEditor.Application.Infrastructure;

internal sealed class ProgramRepository : ComponentRepository<Program>
{
    public ProgramRepository(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        // OnSuccess receives the snapshot of the stored program, created only after its recorded
        // events have been sent.
        RegisterHandler<CreateProgram>(command =>
            Store(command.Program, command.Handler, () => command.OnSuccess(command.Program.CreateSnapshot())));
        RegisterHandler<UpdateProgramByComponentUId>(command =>
            Update(Find(command.ComponentUId), command.Update, command.Handler, command.OnSuccess, command.OnFailure));
        // This is a linear search over all stored programs by the program's own UniqueId instead
        // of the dictionary key. No match passes null, which Update reports as not found.
        RegisterHandler<UpdateProgramByUniqueId>(command =>
            Update(All.SingleOrDefault(program => program.UniqueId == command.ProgramCodeUId),
                command.Update, command.Handler, command.OnSuccess, command.OnFailure));
        // This answers an empty array when no program is stored. Each element is a snapshot, so
        // callers cannot change the stored aggregates.
        RegisterHandler<LoadAllPrograms, ProgramSnapshot[]>(_ =>
            Task.FromResult(All.Select(program => program.CreateSnapshot()).ToArray()));
    }

    protected override Guid ComponentUIdOf(Program component) => component.ProgramComponentUId;

    protected override Name ComponentNameOf(Program component) => component.ComponentName;

    /// <summary>
    /// Unlike the function and function block events, ProgramRemoved also carries the program's
    /// UniqueId next to its component UId and name.
    /// </summary>
    protected override DomainEvent RemovedEvent(Program component) =>
        new ProgramRemoved(component.ProgramComponentUId, component.UniqueId, component.ComponentName.Value);
}
