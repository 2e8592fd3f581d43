/*
 * A request with no data that asks for the UIds of all components.
 */
namespace StEditor.Application.Messages
{
    internal sealed class LoadAllComponentUIds
    {
    }
}
