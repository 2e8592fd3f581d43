/*
 * Parses source text for each kind of component. Only the function parser returns data that
 * includes a return value.
 */
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.ApplicationLayer;

public interface IParseSourceCodeService
{
    ComponentDataWithReturnValue ParseFunction(string sourceCode);
    ComponentData ParseFunctionBlock(string sourceCode);
    ComponentData ParseProgram(string sourceCode);
    /// <summary>
    /// returnType is optional and defaults to null.
    /// returnType is only meaningful for component types that have one, such as functions.
    /// </summary>
    string Format(string componentType, string instanceName, string content, string? returnType = null);
}
