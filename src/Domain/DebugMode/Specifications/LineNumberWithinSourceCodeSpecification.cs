/*
 * Accepts a breakpoint location only when its line number lies strictly between zero and the
 * number of source lines.
 */
using AgentModel;
using System;

namespace StEditor.Application.Domain.DebugMode.Specifications
{
    internal sealed class LineNumberWithinSourceCodeSpecification : ISpecification<BreakpointLocation>
    {
        private readonly string[] _sourceCodeLines;

        public LineNumberWithinSourceCodeSpecification(string[] sourceCodeLines)
        {
            _sourceCodeLines = sourceCodeLines ?? throw new ArgumentException(null, nameof(sourceCodeLines));
        }

        /// <summary>
        /// With three lines, line numbers 1 and 2 pass, while 0 and 3 fail.
        /// </summary>
        public bool IsSatisfied(BreakpointLocation location)
            => location.LineNumber < _sourceCodeLines.Length && location.LineNumber > 0;
    }
}
