// Stand-in for the outside library EditorModule.Messages: the older OnlineVariable message type.
namespace EditorModule.Messages;

/// <summary>
/// Older online-variable message; only used as the element type of the announced channel.
/// </summary>
public sealed class OnlineVariable;
