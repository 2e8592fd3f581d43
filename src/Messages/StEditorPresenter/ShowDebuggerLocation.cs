/*
 * A marker message with no data, where the type alone tells the editor presenter what is asked.
 */
namespace StEditor.Application.Messages.StEditorPresenter
{
    public sealed class ShowDebuggerLocation
    {
        public ShowDebuggerLocation()
        {
        }
    }
}
