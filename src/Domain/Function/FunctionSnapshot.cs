using AgentModel;

namespace StEditor.Application.Domain.Function;

/// <summary>
/// Immutable record of a function's id, name and component UId, equal only when all three match.
/// Function.CreateSnapshot produces it and Function.FromSnapshot restores the aggregate from it.
/// </summary>
public sealed class FunctionSnapshot : ValueObject<FunctionSnapshot>
{
    /// <inheritdoc />
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return this.UniqueId;
        yield return this.Name;
        yield return this.FunctionComponentUId;
    }

    internal FunctionSnapshot(Guid uniqueId, Name name, Guid functionComponentUId)
    {
        this.UniqueId = uniqueId;
        this.Name = name;
        this.FunctionComponentUId = functionComponentUId;
    }

    public Guid UniqueId { get; }
    public Name Name { get; }
    public Guid FunctionComponentUId { get; }
}
