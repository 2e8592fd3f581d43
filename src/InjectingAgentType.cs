/*
 * Keys that InjectAgent uses to pick which agent is injected into a parameter.
 */
namespace StEditor.Application;

/// <summary>
/// Selects which agent an InjectAgent attribute supplies when a constructor takes several
/// parameters of the same agent type.
/// </summary>
public enum InjectingAgentType
{
    VariableTypeRepository,
    PresenterManager,
    UpdateDiagnosticService,
    ComponentValidationThrottle,
}
