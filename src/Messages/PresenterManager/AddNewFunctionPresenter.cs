/*
 * A message asking the presenter manager to add a view for a function, whose content is a
 * ComponentDataWithReturnValue rather than plain ComponentData. The follow-up is OnPresenterAdded,
 * which receives a PresenterAdded value and returns a Task.
 */
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Messages.PresenterManager
{
    public sealed class AddNewFunctionPresenter
    {
        public string Title { get; }
        public Guid ComponentUId { get; }
        public ComponentDataWithReturnValue Content { get; }
        public Func<PresenterAdded, Task> OnPresenterAdded { get; }
        public string FileName { get; }
        public string FunctionName { get; }
        public Error FunctionError { get; }


        /// <summary>
        /// The parameter order does not match the property order: title and file name come after
        /// the content, and the callback comes last.
        /// </summary>
        public AddNewFunctionPresenter(Guid componentUId, ComponentDataWithReturnValue content, string title, string fileName, string functionName, Error functionError, Func<PresenterAdded, Task> onPresenterAdded)
        {
            ComponentUId = componentUId;
            Title = title;
            FileName = fileName;
            OnPresenterAdded = onPresenterAdded;
            Content = content;
            FunctionName = functionName;
            FunctionError = functionError;
        }
    }
}
