/*
 * Creates a new program, function or function block from its name, a component id chosen by the
 * caller and the project path. Each method reports a CreateComponentResult through the
 * return-address header.
 */
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Each method creates a component under projectPath using the id supplied by the caller, and
/// reports the outcome through the header's return channel.
/// </summary>
public interface IAddNewComponentService
{
    Task CreateNewProgram(string programName, Guid programComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header);
    Task CreateNewFunction(string functionName, Guid functionComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header);
    Task CreateNewFunctionBlock(string functionBlockName, Guid functionBlockComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header);
}
