/*
 * Aggregate for a function, built the same way as FunctionBlock. It keeps a name and component
 * UId, handles Rename, and records mismatch events whenever the name disagrees with its file name.
 * Every construction path runs the mismatch check, so restoring a function from a snapshot with a
 * mismatched name records a detection event again. The snapshot round trip carries the id, the
 * current name and the component UId.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.ProgramCode.Commands;

namespace StEditor.Application.Domain.Function;

internal sealed class Function : AggregateRoot<Guid>
{
    public override Guid UniqueId { get; }
    
    public Name ComponentName { get; private set; }
    
    public Guid FunctionComponentUId { get; }
    
    private Function(Guid uniqueId, Name name, Guid functionComponentUId)
    {
        FunctionComponentUId = functionComponentUId;
        this.ComponentName = name;
        this.UniqueId = uniqueId;
        
        this.RegisterHandlers();
        VerifyNameWithFileNameMatch().Tap(this.RecordEvent);
    }

    /// <summary>
    /// The third argument is stored as FunctionComponentUId.
    /// </summary>
    public static Function Create(Guid uniqueId, Name name, Guid functionComponentUId)
    {
        return new Function(uniqueId, name, functionComponentUId);
    }
    
    public static Function FromSnapshot(FunctionSnapshot snapshot)
    {
        return new Function(snapshot.UniqueId, snapshot.Name, snapshot.FunctionComponentUId);
    }

    internal FunctionSnapshot CreateSnapshot()
    {
        return new FunctionSnapshot(UniqueId, ComponentName, FunctionComponentUId);
    }
    
    private void RegisterHandlers()
    {
        this.RegisterHandler<Rename>(this.HandleRename);
    }

    private void HandleRename(Rename c)
    {
        // The pipeline runs only when the new name differs from the current one. It then sets the
        // name, records FunctionRenamed with the old name, records Detected if the new name is
        // mismatched, and records Fixed when a mismatched old name becomes a matching one. An
        // equal name leaves state and events untouched.
        Prelude.Some(this.ComponentName).Where(oldName => oldName != c.NewName).Tap(_ => this.ComponentName = c.NewName)
                .Tap(oldName => this.RecordEvent(new FunctionRenamed(oldName, c.NewName, this.FunctionComponentUId))).Tap(_ => this.VerifyNameWithFileNameMatch().Tap(this.RecordEvent))
                .If(oldName => oldName.IsMismatched && !c.NewName.IsMismatched, _ => this.RecordEvent(new NameMismatchWithFileNameFixed(this.FunctionComponentUId)))
                .Ignore();
    }
    
    private Option<NameMismatchWithFileNameDetected> VerifyNameWithFileNameMatch()
    {
        // Returns a detection event only while the current name is mismatched; otherwise it
        // returns None.
        return Prelude.Some().Where(_ => this.ComponentName.IsMismatched).Map(_ => new NameMismatchWithFileNameDetected(this.FunctionComponentUId, this.ComponentName));
    }
}
