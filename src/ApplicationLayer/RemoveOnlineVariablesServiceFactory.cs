/*
 * Builds a new remove-online-variables orchestrator for each request from the injected agents; the
 * presenter manager is chosen by the InjectAgent attribute.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

internal sealed class RemoveOnlineVariablesServiceFactory : IRemoveOnlineVariablesServiceFactory
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly IReplyAgent _presenterManager;

    public RemoveOnlineVariablesServiceFactory(
        IAgent<Exception> errorHandler,
        IAgent<LogMessage> logAgent,
        [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager)
    {
        _errorHandler = errorHandler;
        _logAgent = logAgent;
        _presenterManager = presenterManager;
    }

    public IOrchestrator Create(RemoveOnlineVariablesContext context)
    {
        return new RemoveOnlineVariablesService(_errorHandler, _logAgent, _presenterManager, context);
    }
}
