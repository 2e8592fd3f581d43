/*
 * Builds a verification orchestrator for a program, function or function block from a shared
 * VerifyComponentContext.
 */
using AgentModel.Implementations.Saga;
using AgentModel.Messages;

namespace StEditor.Application.ApplicationLayer;

public interface IVerifyComponentOrchestratorFactory
{
    IOrchestrator CreateForProgram(VerifyComponentContext context);
    IOrchestrator CreateForFunction(VerifyComponentContext context);
    IOrchestrator CreateForFunctionBlock(VerifyComponentContext context);
}
