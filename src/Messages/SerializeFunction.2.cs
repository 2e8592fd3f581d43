using System;
using System.Threading.Tasks;
using StEditor.Application.Domain.Function;

namespace StEditor.Application.Messages;

/// <summary>
/// Message for a serializer that carries a function snapshot with the file name and source code to
/// write. The optional callback receives the snapshot after serialization.
/// </summary>
internal sealed class SerializeFunction : ISerializerMessage {
    internal SerializeFunction(FunctionSnapshot functionSnapshot, 
        string fileName, string sourceCode, Func<FunctionSnapshot, Task>? onSerialized = default) {
        this.FunctionSnapshot = functionSnapshot;
        this.FileName = fileName;
        this.SourceCode = sourceCode;
        this.OnSerialized = onSerialized;
    }

    internal FunctionSnapshot FunctionSnapshot { get; }

    internal string FileName { get; }

    public string SourceCode { get; }
    
    /// <summary>
    /// Null when the sender does not need to know that serialization finished.
    /// </summary>
    public Func<FunctionSnapshot, Task>? OnSerialized { get; }
}
