/*
 * Builds the orchestrator that opens a component from a file. There is one method for each
 * component kind, and all of them take the same context.
 */
using AgentModel.Implementations.Saga;

namespace StEditor.Application.ApplicationLayer;

public interface IOpenFromFileServiceOrchestratorFactory
{
    IOrchestrator CreateForProgram(OpenComponentContext context);
    IOrchestrator CreateForFunction(OpenComponentContext context);
    IOrchestrator CreateForFunctionBlock(OpenComponentContext context);
}
