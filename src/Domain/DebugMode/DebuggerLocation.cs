/*
 * Value object for where the debugger currently stands: a line inside a component, with no offset.
 * Two locations are equal when both the line and the component match. DebugMode holds at most one
 * of these as an Option.
 */
using AgentModel;

namespace StEditor.Application.Domain.DebugMode;

internal sealed class DebuggerLocation : ValueObject<DebuggerLocation>
{
    public int LineNumber { get; }
    public Guid ComponentUId { get; }
    
    public DebuggerLocation(int lineNumber, Guid componentUId)
    {
        this.LineNumber = lineNumber;
        this.ComponentUId = componentUId;
    }
    
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return LineNumber;
        yield return ComponentUId;
    }
}
