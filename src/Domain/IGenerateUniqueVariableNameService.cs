/*
 * Declares how a variable name is made from a template name and the names already in use.
 */
namespace StEditor.Application.Domain;

/// <summary>
/// Produces a name derived from templateName that does not clash with any of
/// existVariableNames.
/// </summary>
internal interface IGenerateUniqueVariableNameService
{
    string GenerateByTemplateName(string templateName, IEnumerable<string> existVariableNames);
}
