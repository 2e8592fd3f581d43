/*
 * A serializer request to delete the files of one function block, keyed by its UId and a template
 * file name.
 */
using AgentModel;

namespace StEditor.Application.Messages
{
    internal sealed class RemoveFunctionBlockFiles : ISerializerMessage
    {
        public Guid FunctionBlockUId { get; }
        internal string TemplateFileName { get; }

        /// <summary>
        /// The argument order is the template file name first, then the UId.
        /// </summary>
        internal RemoveFunctionBlockFiles(string templateFileName, Guid functionBlockUId)
        {
            TemplateFileName = templateFileName;
            FunctionBlockUId = functionBlockUId;
        }
    }
}
