/*
 * Marks the messages that the online variable proxy handles.
 */
namespace StEditor.Application.Messages
{
    public interface IOnlineVariableProxyMessage
    {
    }
}
