/*
 * Bundles an opened document's file name and source text with the agent that presents it; all
 * three are stored as given without checks.
 */
using AgentModel.Contract;
using StEditor.Application.Domain;

namespace StEditor.Application.BoundaryObjects
{
    public class OpenedDocumentData
    {
        public string FileName { get; }
        public string SourceCode { get; }
        public IAgent Presenter { get; }

        public OpenedDocumentData(string fileName, string sourceCode, IAgent presenter)
        {
            FileName = fileName;
            SourceCode = sourceCode;
            Presenter = presenter;
        }
    }
}
