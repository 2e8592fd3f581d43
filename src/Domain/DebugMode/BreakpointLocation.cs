/*
 * Value object placing a breakpoint by component UId, line number and offset. Two locations are
 * equal only when all three values match.
 */
using AgentModel;

namespace StEditor.Application.Domain.DebugMode;

internal sealed class BreakpointLocation(Guid componentUId, int lineNumber, int offset) : ValueObject<BreakpointLocation>
{
    public Guid ComponentUId { get; } = componentUId;
    public int LineNumber { get; } = lineNumber;
    public int Offset { get; } = offset;

    /// <summary>
    /// The order here is component, then line, then offset. Every one of them counts, so
    /// breakpoints on the same line at different offsets are distinct.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return this.ComponentUId;
        yield return this.LineNumber;
        yield return this.Offset;
    }
}
