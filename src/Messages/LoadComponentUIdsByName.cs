/*
 * Requests the component UIds that match a component name, and can be created only inside this
 * assembly.
 */
namespace StEditor.Application.Messages
{
    public sealed class LoadComponentUIdsByName
    {
        public string ComponentName { get; }

        internal LoadComponentUIdsByName(string componentName)
        {
            ComponentName = componentName;
        }
    }
}
