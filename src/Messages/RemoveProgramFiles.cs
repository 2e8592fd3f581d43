/*
 * A serializer request to delete the files of one program, keyed by its UId and a template file
 * name.
 */
using AgentModel;

namespace StEditor.Application.Messages
{
    internal sealed class RemoveProgramFiles : ISerializerMessage
    {
        public Guid ProgramCodeUId { get; }
        internal string TemplateFileName { get; }

        /// <summary>
        /// The argument order is the template file name first, then the UId.
        /// </summary>
        internal RemoveProgramFiles(string templateFileName, Guid programCodeUId)
        {
            TemplateFileName = templateFileName;
            ProgramCodeUId = programCodeUId;
        }
    }
}
