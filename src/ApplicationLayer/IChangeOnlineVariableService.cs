/*
 * Sets an online variable's prepared value, optionally forced, through the given proxy and
 * presenter agents.
 */
using AgentModel.Contract;
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;
public interface IChangeOnlineVariableService
{
    /// <summary>
    /// isForced chooses between forcing the value and only preparing it. The proxy carries the
    /// request, and presenter is given the result.
    /// </summary>
    Task ChangePreparedValue(Guid variableUId, string value, bool isForced, IAgent<IOnlineVariableProxyMessage> proxy, IAgent presenter);
}
