/*
 * Immutable value copy of a Program. Its variables are copied into an array at construction, so
 * later changes to the source sequence do not reach it. Equality is built from the id, name,
 * component id and file name, followed by each variable snapshot in order.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode;

public sealed class ProgramSnapshot : ValueObject<ProgramSnapshot>
{
    public Guid UniqueId { get; }

    public string Name { get; }

    public Guid ProgramComponentUId { get; }

    public string FileName { get; }

    public IReadOnlyCollection<VariableSnapshot> Variables { get; }

    internal ProgramSnapshot
    (
        Guid uniqueId,
        string name,
        Guid programComponentUId,
        string fileName,
        IEnumerable<VariableSnapshot> variables
    )
    {
        UniqueId = uniqueId;
        Name = name;
        ProgramComponentUId = programComponentUId;
        FileName = fileName;
        Variables = variables.ToArray();
    }

    protected override IEnumerable<object?> GetEqualityAttributes()
    {
        yield return UniqueId;
        yield return Name;
        yield return ProgramComponentUId;
        yield return FileName;
        foreach (var variable in Variables)
        {
            yield return variable;
        }
    }
}
