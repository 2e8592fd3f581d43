using System;
using System.Threading.Tasks;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages;

/// <summary>
/// Message for a serializer that carries a function block snapshot together with the file name and
/// source code to write. The optional callback receives the snapshot afterwards.
/// </summary>
internal sealed class SerializeFunctionBlock : ISerializerMessage {
    internal SerializeFunctionBlock(FunctionBlockSnapshot functionBlockSnapshot, 
        string fileName, string sourceCode, Func<FunctionBlockSnapshot, Task>? onSerialized = default) {
        this.FunctionBlockSnapshot = functionBlockSnapshot;
        this.FileName = fileName;
        this.SourceCode = sourceCode;
        this.OnSerialized = onSerialized;
    }

    internal FunctionBlockSnapshot FunctionBlockSnapshot { get; }

    internal string FileName { get; }

    public string SourceCode { get; }
    
    /// <summary>
    /// Null when the sender does not wait for the serialization result.
    /// </summary>
    public Func<FunctionBlockSnapshot, Task>? OnSerialized { get; }
}
