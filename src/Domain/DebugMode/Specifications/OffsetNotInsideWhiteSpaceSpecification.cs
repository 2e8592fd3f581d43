/*
 * Accepts a breakpoint location only when its offset lies between the first non-whitespace
 * character of its line and the end of that line.
 */
using AgentModel;
using System;
using System.Linq;
using static FunctionalProgramming.Prelude;
using static FunctionalProgramming.OptionExtensions;

namespace StEditor.Application.Domain.DebugMode.Specifications
{
    internal sealed class OffsetNotInsideWhiteSpaceSpecification : ISpecification<BreakpointLocation>
    {
        private readonly string[] _sourceCodeLines;

        public OffsetNotInsideWhiteSpaceSpecification(string[] sourceCodeLines)
        {
            _sourceCodeLines = sourceCodeLines ?? throw new ArgumentException(null, nameof(sourceCodeLines));
        }

        public bool IsSatisfied(BreakpointLocation location)
            => Some(FindFirstNonWhitespaceCharacterIndex(_sourceCodeLines[location.LineNumber]))
                .Map(firstNonWhitespaceIndex =>
                    !int.IsNegative(firstNonWhitespaceIndex) &&
                    firstNonWhitespaceIndex <= location.Offset &&
                    GetSourceCodeLengthUpToLine(location.LineNumber) + location.Offset < GetSourceCodeLengthUpToLine(location.LineNumber + 1))
                .GetOrElse(false);

        private int GetSourceCodeLengthUpToLine(int lineNumber)
            => _sourceCodeLines.Take(lineNumber).Sum(line => line.Length);

        /// <summary>
        /// On an empty or all-whitespace line, FirstOrDefault yields '\0', which is normally not
        /// found, so the result is -1 and the check fails.
        /// </summary>
        private static int FindFirstNonWhitespaceCharacterIndex(string codeLine)
            => codeLine.IndexOf(codeLine.FirstOrDefault(character => !char.IsWhiteSpace(character)));
    }
}
