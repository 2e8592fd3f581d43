/*
 * A message that hands the editor presenter the document range where the debugger marker is now
 * shown.
 */
using EditorModule.Messages;

namespace StEditor.Application.Messages.StEditorPresenter;

public sealed class UpdateDocumentRangeMarker
{
    public DocumentRange Range { get; }

    public UpdateDocumentRangeMarker(DocumentRange range)
    {
        Range = range;
    }
}
