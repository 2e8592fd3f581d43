/*
 * A serializer request to delete the files of one function, keyed by its UId and a template file
 * name.
 */
using AgentModel;

namespace StEditor.Application.Messages
{
    internal sealed class RemoveFunctionFiles : ISerializerMessage
    {
        public Guid FunctionUId { get; }
        internal string TemplateFileName { get; }

        /// <summary>
        /// The second argument is stored as FunctionUId, whatever its parameter name says.
        /// </summary>
        internal RemoveFunctionFiles(string templateFileName, Guid programCodeUId)
        {
            TemplateFileName = templateFileName;
            FunctionUId = programCodeUId;
        }
    }
}
