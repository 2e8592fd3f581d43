/*
 * Immutable record of a function block's id, name and component UId, compared on all three values.
 * FunctionBlock.CreateSnapshot builds it and FunctionBlock.FromSnapshot rebuilds the aggregate
 * from it.
 */
using AgentModel;

namespace StEditor.Application.Domain.FunctionBlock;

public sealed class FunctionBlockSnapshot : ValueObject<FunctionBlockSnapshot>
{
    /// <inheritdoc />
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return this.UniqueId;
        yield return this.Name;
        yield return this.FunctionBlockComponentUId;
    }

    /// <summary>
    /// The constructor is internal, so only this assembly can create snapshots, although the type
    /// and its getters are public.
    /// </summary>
    internal FunctionBlockSnapshot(Guid uniqueId, Name name, Guid functionBlockComponentUId)
    {
        this.UniqueId = uniqueId;
        this.Name = name;
        this.FunctionBlockComponentUId = functionBlockComponentUId;
    }

    public Guid UniqueId { get; }
    public Name Name { get; }
    public Guid FunctionBlockComponentUId { get; }
}
