/*
 * Commands asking the serializer to load a program, function or function block from a list of file
 * names into the component with the given id. The program variant derives from Message and keeps
 * its ReturnAddressHeader in the base class. The function and block variants hold a
 * SuccessfulResult channel themselves. Their data properties are internal, so only this assembly
 * can read them.
 */
using System;
using System.Collections.Immutable;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда по десериализации программы
/// </summary>
public class DeserializeProgram : AgentModel.Messages.Message<ReturnAddressHeader<SuccessfulResult>>, ISerializerMessage
{
    internal IImmutableList<string> FileNames { get; }
    
    internal Guid ComponentUId { get; }

    /// <summary>
    /// The header goes to the base constructor, so the reply route for this command lives in the
    /// Message base rather than in a property here.
    /// </summary>
    public DeserializeProgram(
        ReturnAddressHeader<SuccessfulResult> header,
        IImmutableList<string> fileNames,
        Guid componentUId)
        : base(header)
    {
        FileNames = fileNames;
        ComponentUId = componentUId;
    }
}

/// <summary>
/// Команда по десериализации функции
/// </summary>
public class DeserializeFunction : ISerializerMessage
{
    internal IImmutableList<string> FileNames { get; }
    
    internal Guid ComponentUId { get; }

    internal IMessageChannel<SuccessfulResult> Channel { get; }

    /// <summary>
    /// Arguments run channel, file names, component id, and each is stored as given without checks.
    /// </summary>
    public DeserializeFunction(
        IMessageChannel<SuccessfulResult> channel,
        IImmutableList<string> fileNames,
        Guid componentUId)
    {
        Channel = channel;
        FileNames = fileNames;
        ComponentUId = componentUId;
    }
}

/// <summary>
/// Команда по десериализации функционального блока
/// </summary>
public class DeserializeFunctionBlock : ISerializerMessage
{
    internal IImmutableList<string> FileNames { get; }

    internal Guid ComponentUId { get; }

    internal IMessageChannel<SuccessfulResult> Channel { get; }

    /// <summary>
    /// Same shape and argument order as DeserializeFunction.
    /// </summary>
    public DeserializeFunctionBlock(
        IMessageChannel<SuccessfulResult> channel,
        IImmutableList<string> fileNames,
        Guid componentUId)
    {
        Channel = channel;
        FileNames = fileNames;
        ComponentUId = componentUId;
    }
}
