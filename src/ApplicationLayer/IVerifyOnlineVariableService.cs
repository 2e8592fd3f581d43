/*
 * Verifies a value for an online variable, identified by its hash and session id, with a presenter
 * agent passed in.
 */
using AgentModel.Contract;

namespace StEditor.Application.ApplicationLayer;
public interface IVerifyOnlineVariableService
{
    Task VerifyValue(string value, string variableHash, bool isForced, int sessionId, IAgent presenter);
}
