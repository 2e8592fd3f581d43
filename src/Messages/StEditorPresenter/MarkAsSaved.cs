/*
 * A marker message with no data; only this assembly can create it, because its constructor is
 * internal.
 */
namespace StEditor.Application.Messages.StEditorPresenter
{
    public sealed class MarkAsSaved
    {
        internal MarkAsSaved()
        {
        }
    }
}
