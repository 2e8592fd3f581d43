/*
 * A serializer request that carries only a file name template for the file to read, and only this
 * assembly can create it.
 */
using AgentModel;

namespace StEditor.Application.Messages
{
    internal sealed class ReadSourceCodeFile : ISerializerMessage
    {
        public string FileNameTemplate { get; }

        internal ReadSourceCodeFile(string fileNameTemplate)
        {
            FileNameTemplate = fileNameTemplate;
        }
    }
}
