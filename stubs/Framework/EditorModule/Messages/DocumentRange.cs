// Stand-in for the outside library EditorModule.Messages: DocumentRange, DocumentPosition.
namespace EditorModule.Messages;

/// <summary>A range of lines in a source document, from Start to End inclusive.</summary>
public sealed class DocumentRange
{
    public DocumentPosition Start { get; init; } = new();

    public DocumentPosition End { get; init; } = new();
}

public sealed class DocumentPosition
{
    public uint Line { get; init; }
}
