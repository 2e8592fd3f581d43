/*
 * Messages that switch online mode on and off, push an updated OnlineVariable, and forward an
 * online-variable proxy message.
 */
using AgentModel.Contract;
using EditorModule.Messages.OnlineMode;

namespace StEditor.Application.Messages;

public sealed class EnableOnlineMode
{
    public EnableOnlineMode()
    {
    }
}

public sealed class DisableOnlineMode
{
    public DisableOnlineMode()
    {
    }
}

public sealed class UpdateOnlineVariable
{
    public OnlineVariable Variable { get; }

    public UpdateOnlineVariable(OnlineVariable variable)
    {
        Variable = variable;
    }
}

/// <summary>
/// Wraps another proxy message together with its optional sender, and is itself a proxy message, so
/// wrappers can nest.
/// </summary>
public sealed class ForwardMessage(IAgent? sender, IOnlineVariableProxyMessage message) : IOnlineVariableProxyMessage
{
    public IAgent? Sender { get; } = sender;

    public IOnlineVariableProxyMessage Message { get; } = message;
}
