/*
 * A message that carries the line for the debugger marker; the constructor stores any int
 * unchecked.
 */
namespace StEditor.Application.Messages.StEditorPresenter
{
    public sealed class UpdateDebuggerMarkerLocation
    {
        public int LineNumber { get; }

        public UpdateDebuggerMarkerLocation(int lineNumber)
        {
            LineNumber = lineNumber;
        }
    }
}
