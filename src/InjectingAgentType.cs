/*
 * Keys that InjectAgent uses to pick which agent is injected into a parameter.
 */
namespace StEditor.Application;

public enum InjectingAgentType
{
    VariableTypeRepository,
    PresenterManager,
    UpdateDiagnosticService,
    ComponentValidationThrottle,
}
