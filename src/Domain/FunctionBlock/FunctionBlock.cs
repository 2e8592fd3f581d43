/*
 * Aggregate for a function block that tracks its name and records events when the name changes or
 * disagrees with its file name. Create and FromSnapshot both go through the private constructor,
 * so a mismatched name records a detection event on every construction, including restore from a
 * snapshot. Rename is the only command registered. CreateSnapshot captures the id, the current
 * name and the component UId, and FromSnapshot reads the same three values back.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.ProgramCode.Commands;

namespace StEditor.Application.Domain.FunctionBlock;

internal sealed class FunctionBlock : AggregateRoot<Guid>
{
    public override Guid UniqueId { get; }
    
    public Name ComponentName { get; private set; }
    
    public Guid FunctionBlockComponentUId { get; }
    
    private FunctionBlock(Guid uniqueId, Name name, Guid functionBlockComponentUId)
    {
        FunctionBlockComponentUId = functionBlockComponentUId;
        this.ComponentName = name;
        this.UniqueId = uniqueId;
        this.RegisterHandlers();
        VerifyNameWithFileNameMatch().Tap(this.RecordEvent);
    }

    /// <summary>
    /// The third argument is stored as FunctionBlockComponentUId.
    /// </summary>
    public static FunctionBlock Create(Guid uniqueId, Name name, Guid functionBlockComponentUId)
    {
        return new FunctionBlock(uniqueId, name, functionBlockComponentUId);
    }
    
    public static FunctionBlock FromSnapshot(FunctionBlockSnapshot snapshot)
    {
        return new FunctionBlock(snapshot.UniqueId, snapshot.Name, snapshot.FunctionBlockComponentUId);
    }

    internal FunctionBlockSnapshot CreateSnapshot()
    {
        return new FunctionBlockSnapshot(UniqueId, ComponentName, FunctionBlockComponentUId);
    }
    
    private void RegisterHandlers()
    {
        this.RegisterHandler<Rename>(this.HandleRename);
    }

    private void HandleRename(Rename c)
    {
        // Renaming to an equal name does nothing. Otherwise the name is set and a rename event
        // records the old and new names. The new name is then checked for a mismatch, and a Fixed
        // event follows when the old name was mismatched and the new one is not. Example:
        // mismatched old name and matching new name records Renamed then Fixed; matching old name
        // and mismatched new name records Renamed then Detected.
        Prelude.Some(this.ComponentName).Where(oldName => oldName != c.NewName).Tap(_ => this.ComponentName = c.NewName).Tap(oldName => this.RecordEvent(new FunctionBlockRenamed(oldName, c.NewName, this.FunctionBlockComponentUId))).
                Tap(_ => this.VerifyNameWithFileNameMatch().Tap(this.RecordEvent)).
                If(oldName => oldName.IsMismatched && !c.NewName.IsMismatched, _ => this.RecordEvent(new NameMismatchWithFileNameFixed(this.FunctionBlockComponentUId))).Ignore();
    }
    
    private Option<NameMismatchWithFileNameDetected> VerifyNameWithFileNameMatch()
    {
        // Produces a detection event only while the current name is mismatched; otherwise it
        // produces None.
        return Prelude.Some().Where(_ => this.ComponentName.IsMismatched).Map(_ => new NameMismatchWithFileNameDetected(this.FunctionBlockComponentUId, this.ComponentName));
    }
}
