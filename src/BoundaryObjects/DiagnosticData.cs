/*
 * Immutable diagnostic record for the user interface: a start and an end position, each as a line
 * and a character, plus severity and message. Unsigned fields keep positions from being negative,
 * but nothing checks that the end follows the start.
 */

namespace StEditor.Application.BoundaryObjects
{
    public class DiagnosticData
    {
        public uint StartLine { get; }
        public uint StartCharacter { get; }
        public uint EndLine { get; }
        public uint EndCharacter { get; }
        public Severity EditorDiagnosticSeverity { get; }
        public string Message { get; }

        public DiagnosticData(uint startLine, uint startCharacter, uint endLine, uint endCharacter,
            Severity editorDiagnosticSeverity, string message)
        {
            StartLine = startLine;
            StartCharacter = startCharacter;
            EndLine = endLine;
            EndCharacter = endCharacter;
            EditorDiagnosticSeverity = editorDiagnosticSeverity;
            Message = message;
        }
    }
}
