/*
 * A message asking the presenter manager to add a view for a function block, with the block's
 * identity, content, naming and current Error. The caller's follow-up travels inside the message
 * as OnPresenterAdded, which receives a PresenterAdded value and returns a Task.
 */
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Messages.PresenterManager
{
    public sealed class AddNewFunctionBlockPresenter
    {
        public string Title { get; }
        public Guid ComponentUId { get; }
        public ComponentData Content { get; }
        public Func<PresenterAdded, Task> OnPresenterAdded { get; }
        public string FileName { get; }
        public string FunctionBlockName { get; }
        public Error FunctionBlockError { get; }


        /// <summary>
        /// The parameter order does not match the property order: title and file name come after
        /// the content, and the callback comes last.
        /// </summary>
        public AddNewFunctionBlockPresenter(Guid componentUId, ComponentData content, string title, string fileName, string functionBlockName, Error functionBlockError, Func<PresenterAdded, Task> onPresenterAdded)
        {
            ComponentUId = componentUId;
            Title = title;
            FileName = fileName;
            OnPresenterAdded = onPresenterAdded;
            Content = content;
            FunctionBlockName = functionBlockName;
            FunctionBlockError = functionBlockError;
        }
    }
}
