/*
 * Holds the rename inputs as get-only properties copied from the primary-constructor parameters,
 * and exposes only the header outside this assembly.
 */
using System;
using AgentModel.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.MessageSystem;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// A default instance leaves NewName, ReturnChannel and Header null and ComponentUId empty.
/// </summary>
public readonly struct RenameComponentContext(
    Guid componentUId, 
    string newName, 
    IMessageChannel<RenameComponentResult> resultChannel,
    CompletionHeader header)
{
    internal Guid ComponentUId { get; } = componentUId;

    internal string NewName { get; } = newName;

    /// <summary>
    /// Stores the resultChannel parameter under a different name.
    /// </summary>
    internal IMessageChannel<RenameComponentResult> ReturnChannel { get; } = resultChannel;

    public CompletionHeader Header { get; } = header;
}
