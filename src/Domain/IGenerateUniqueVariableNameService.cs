/*
 * Declares how a variable name is made from a template name and the names already in use.
 */
namespace StEditor.Application.Domain;

internal interface IGenerateUniqueVariableNameService
{
    string GenerateByTemplateName(string templateName, IEnumerable<string> existVariableNames);
}
