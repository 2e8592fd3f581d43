/*
 * Wraps an online variable from the editor's shared message types so it can be passed on as an
 * update.
 */
namespace StEditor.Application.Messages
{
    public sealed class UpdateOnlineVariable
    {
        public EditorModule.Messages.OnlineMode.OnlineVariable Variable { get; }

        public UpdateOnlineVariable(EditorModule.Messages.OnlineMode.OnlineVariable variable)
        {
            Variable = variable;
        }
    }
}
