/*
 * A serializer request to write a program's source code to FileName, together with the snapshot
 * the code belongs to. OnSerialized is optional and defaults to null. When it is given, it is
 * typed to receive a ProgramSnapshot and return a Task.
 */
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages
{
    internal sealed class SerializeProgram : ISerializerMessage
    {
        internal ProgramSnapshot ProgramSnapshot { get; }
        internal string FileName { get; }
        public string SourceCode { get; }
        public Func<ProgramSnapshot, Task>? OnSerialized { get; }

        internal SerializeProgram(ProgramSnapshot programSnapshot, string fileName, string sourceCode, Func<ProgramSnapshot, Task>? onSerialized = null)
        {
            ProgramSnapshot = programSnapshot;
            FileName = fileName;
            SourceCode = sourceCode;
            OnSerialized = onSerialized;
        }
    }
}
