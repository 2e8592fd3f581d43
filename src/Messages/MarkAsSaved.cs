namespace StEditor.Application.Messages;

/// <summary>
/// Сообщение, что комопнент был сохранен
/// </summary>
public sealed class MarkAsSaved
{
    /// <summary>
    /// Marker message; only this assembly creates it.
    /// </summary>
    internal MarkAsSaved()
    {
    }
}
