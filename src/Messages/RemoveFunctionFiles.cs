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
        /// The second argument is stored as FunctionUId.
        /// </summary>
        internal RemoveFunctionFiles(string templateFileName, Guid functionUId)
        {
            TemplateFileName = templateFileName;
            FunctionUId = functionUId;
        }
    }
}
