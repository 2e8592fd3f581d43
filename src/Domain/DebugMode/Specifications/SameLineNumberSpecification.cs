/*
 * Matches a breakpoint location whose line number equals the one given at construction; the offset
 * is ignored.
 */
using AgentModel;

namespace StEditor.Application.Domain.DebugMode.Specifications
{
    internal sealed class SameLineNumberSpecification : ISpecification<BreakpointLocation>
    {
        private readonly int _lineNumber;

        public SameLineNumberSpecification(int lineNumber)
        {
            _lineNumber = lineNumber;
        }

        public bool IsSatisfied(BreakpointLocation location)
            => location.LineNumber == _lineNumber;
    }
}
