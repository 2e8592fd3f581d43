/*
 * A marker message with no data, where the type alone tells the presenter manager what is asked.
 */
namespace StEditor.Application.Messages.PresenterManager
{
    /// <summary>
    /// Signal to leave online mode; it carries no data.
    /// </summary>
    public sealed class DisableOnlineMode
    {
        public DisableOnlineMode()
        {
        }
    }
}
