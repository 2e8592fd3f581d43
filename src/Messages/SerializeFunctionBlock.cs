/*
 * A serializer request to write a function block's source code to FileName, together with its
 * FunctionBlockSnapshot. OnSerialized is optional and defaults to null. When it is set, it
 * receives a FunctionBlockSnapshot and returns a Task.
 */
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages
{
    internal sealed class SerializeFunctionBlock : ISerializerMessage
    {
        internal FunctionBlockSnapshot FunctionBlockSnapshot { get; }
        internal string FileName { get; }
        public string SourceCode { get; }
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
