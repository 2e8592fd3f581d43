/*
 * Requests the component UIds that match a program name, and can be created only inside this
 * assembly.
 */
namespace StEditor.Application.Messages
{
    public sealed class LoadComponentUIdsByName
    {
        public string ProgramName { get; }

        internal LoadComponentUIdsByName(string programName)
        {
            ProgramName = programName;
        }
    }
}
