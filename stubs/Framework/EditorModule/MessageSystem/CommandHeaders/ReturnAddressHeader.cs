// Stand-in for the outside library EditorModule.MessageSystem.CommandHeaders: ReturnAddressHeader<T>.
namespace EditorModule.MessageSystem.CommandHeaders;

/// <summary>Command header that names the channel the reply goes to.</summary>
public sealed class ReturnAddressHeader<T>(IMessageChannel<T> returnChannel)
{
    public IMessageChannel<T> ReturnChannel { get; } = returnChannel;
}
