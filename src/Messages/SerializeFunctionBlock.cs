/*
 * A serializer request to write a function block's source code to FileName, together with its
 * FunctionBlockSnapshot. OnSerialized is optional and defaults to null. When it is set, it
 * receives a FunctionBlockSnapshot and returns a Task.
 */
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages
{
    /// <summary>
    /// Message for a serializer that carries a function block snapshot together with the file name and
    /// source code to write. The optional callback receives the snapshot afterwards.
    /// </summary>
    internal sealed class SerializeFunctionBlock : ISerializerMessage
    {
        internal FunctionBlockSnapshot FunctionBlockSnapshot { get; }
        internal string FileName { get; }
        public string SourceCode { get; }
        /// <summary>
        /// Null when the sender does not wait for the serialization result.
        /// </summary>
        public Func<FunctionBlockSnapshot, Task>? OnSerialized { get; }

        internal SerializeFunctionBlock(FunctionBlockSnapshot functionBlockSnapshot, string fileName, string sourceCode, Func<FunctionBlockSnapshot, Task>? onSerialized = null)
        {
            FunctionBlockSnapshot = functionBlockSnapshot;
            FileName = fileName;
            SourceCode = sourceCode;
            OnSerialized = onSerialized;
        }
    }
}
