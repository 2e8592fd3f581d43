/*
 * A serializer request to write a function's source code to FileName, together with the
 * FunctionSnapshot it belongs to. OnSerialized is optional and defaults to null. When it is set,
 * it receives a FunctionSnapshot and returns a Task.
 */
using AgentModel;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages
{
    /// <summary>
    /// Message for a serializer that carries a function snapshot with the file name and source code to
    /// write. The optional callback receives the snapshot after serialization.
    /// </summary>
    internal sealed class SerializeFunction : ISerializerMessage
    {
        internal FunctionSnapshot FunctionSnapshot { get; }
        internal string FileName { get; }
        public string SourceCode { get; }
        /// <summary>
        /// Null when the sender does not need to know that serialization finished.
        /// </summary>
        public Func<FunctionSnapshot, Task>? OnSerialized { get; }

        internal SerializeFunction(FunctionSnapshot functionSnapshot, string fileName, string sourceCode, Func<FunctionSnapshot, Task>? onSerialized = null)
        {
            FunctionSnapshot = functionSnapshot;
            FileName = fileName;
            SourceCode = sourceCode;
            OnSerialized = onSerialized;
        }
    }
}
