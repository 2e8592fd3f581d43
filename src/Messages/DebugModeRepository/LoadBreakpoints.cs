/*
 * A marker message with no data, where the type alone tells the debug mode repository what is
 * asked.
 */
namespace StEditor.Application.Messages.DebugModeRepository
{
    internal sealed class LoadBreakpoints
    {
        public LoadBreakpoints()
        {
        }
    }
}
