/*
 * Marks the messages that the serializer handles: writing, reading, renaming and removing a
 * component's files.
 */
namespace StEditor.Application.Messages
{
    public interface ISerializerMessage
    {
    }
}
