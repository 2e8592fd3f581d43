/*
 * A marker message with no data, where the type alone tells the presenter manager what is asked.
 */
namespace StEditor.Application.Messages.PresenterManager
{
    public sealed class DisableOnlineMode
    {
        public DisableOnlineMode()
        {
        }
    }
}
