/*
 * Builds a rename orchestrator for a program, function or function block. All three methods take
 * the same RenameComponentContext.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface IRenameComponentOrchestratorFactory
{
    IOrchestrator CreateForProgram(RenameComponentContext context);
    IOrchestrator CreateForFunction(RenameComponentContext context);
    IOrchestrator CreateForFunctionBlock(RenameComponentContext context);
}
