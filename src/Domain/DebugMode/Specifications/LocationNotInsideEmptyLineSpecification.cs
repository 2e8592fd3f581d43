/*
 * Accepts a breakpoint only if the line given at construction has non-whitespace text; the
 * location passed in is never inspected.
 */
using AgentModel;
using System;

namespace StEditor.Application.Domain.DebugMode.Specifications
{
    internal sealed class LocationNotInsideEmptyLineSpecification : ISpecification<BreakpointLocation>
    {
        private readonly string _sourceCodeLine;

        public LocationNotInsideEmptyLineSpecification(string sourceCodeLine)
        {
            // Null is rejected here, but an empty line is accepted and makes every check fail.
            _sourceCodeLine = sourceCodeLine ?? throw new ArgumentException(null, nameof(sourceCodeLine));
        }

        public bool IsSatisfied(BreakpointLocation location)
            => !string.IsNullOrWhiteSpace(_sourceCodeLine);
    }
}
