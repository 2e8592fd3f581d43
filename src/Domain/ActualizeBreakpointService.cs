/*
 * Repositions a debugger breakpoint within a program's source text. ActualizeLocation splits the
 * text into lines through GetSourceCodeLines and uses zero-based line numbers as array indexes. It
 * checks that the location exists, is on a non-empty line and is not on whitespace, and moves the
 * offset to the line's first non-whitespace character when needed. ActualizeBy instead moves a
 * breakpoint to the nearest of a given set of allowed locations on its own line.
 */
using System.Collections.Generic;
using FunctionalProgramming;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Specifications;

namespace StEditor.Application.Domain;

internal sealed class ActualizeBreakpointService : IActualizeBreakpointService
{
    public Option<Breakpoint> ActualizeLocation(Breakpoint breakpoint, string sourceCode)
    {
        return Prelude.Some(GetSourceCodeLines(sourceCode).ToArray()).Bind(sourceCodeLines =>
        {
            // A line number outside the text takes the fallback below: with more than one line the
            // breakpoint moves to the end of the last line, otherwise the result is None.
            return Prelude.Some().Where(_ => new LineNumberWithinSourceCodeSpecification(sourceCodeLines).IsSatisfied(breakpoint.Location))
                .Match(_ =>
                {
                    // An empty line yields None; an offset on whitespace moves to the first
                    // non-whitespace character, so for "  x := 1;" the new offset is 2.
                    return Prelude.Some(sourceCodeLines[breakpoint.Location.LineNumber])
                        .Where(codeLine => new LocationNotInsideEmptyLineSpecification(codeLine).IsSatisfied(breakpoint.Location))
                        .Map(codeLine => Prelude.Some(codeLine)
                            .Where(_ => new OffsetNotInsideWhiteSpaceSpecification(sourceCodeLines).IsSatisfied(breakpoint.Location))
                            .Match(
                                _ => breakpoint,
                                () => breakpoint.WithNewLocation(
                                    breakpoint.Location.LineNumber,
                                    codeLine.IndexOf(codeLine.FirstOrDefault(character => !char.IsWhiteSpace(character)))
                                )
                            )
                        );
                }, () => Prelude.Some()
                    .Where(_ => sourceCodeLines.Length > 1)
                    .Map(_ => breakpoint
                        .WithNewLocation(sourceCodeLines.Length - 1, sourceCodeLines.Last().Length)
                    ));
            }
        );
    }

    public Breakpoint ActualizeBy(Breakpoint breakpoint, FList<BreakpointLocation> possibleLocations)
    {
        // An empty list, or a list with no candidate on the breakpoint's line, falls back to
        // breakpoint.Block.
        return Prelude.Some()
            .Where(_ => !possibleLocations.IsEmpty)
            .Match(_ =>
            {
                // Only locations on the breakpoint's line are candidates, and the smallest offset
                // distance wins; OrderBy keeps list order on ties. For offset 7 with candidates at
                // 3 and 10 the distances are 4 and 3, so 10 is chosen.
                return possibleLocations
                    .Where(location => new SameLineNumberSpecification(location.LineNumber).IsSatisfied(breakpoint.Location))
                    .OrderBy(location => Math.Abs(location.Offset - breakpoint.Location.Offset))
                    .FirstOrDefault()
                    .AsOption()
                    .Match(
                        suitableLocation => breakpoint.Location != suitableLocation ? breakpoint.WithNewLocation(suitableLocation.LineNumber, suitableLocation.Offset): breakpoint,
                        breakpoint.Block
                    );
            }, breakpoint.Block);
    }
    
    private static IEnumerable<string> GetSourceCodeLines(string sourceCode)
    {
        string[] lines = sourceCode
            .Split(new [] { "\r\n", "\n" }, StringSplitOptions.None);

        for (int i = 0; i < lines.Length; i++)
        {
            // Every line except the first and the last gets Environment.NewLine appended, and that
            // counts in the line's length.
            yield return i < lines.Length - 1 && i > 0 ? lines[i] + Environment.NewLine : lines[i];
        }
    }
}
