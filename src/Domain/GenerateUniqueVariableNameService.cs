/*
 * Builds a new variable name from the template followed by the lowest positive number that no
 * existing name of the form template-plus-digits already uses.
 */
using System.Text.RegularExpressions;
using FunctionalProgramming;

namespace StEditor.Application.Domain;

/// <summary>
/// Сервис для генерации уникальных имен переменных
/// </summary>
internal sealed class GenerateUniqueVariableNameService : IGenerateUniqueVariableNameService
{
    /// <summary>
    /// Создает новое имя переменной на основании шаблона названия и существующих переменных
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public string GenerateByTemplateName(string templateName, IEnumerable<string> existVariableNames)
    {
        // Matching ignores case and covers the whole name. A bare template, or a digit run too
        // large for int, counts as 0, and 0 never blocks a candidate.
        // The template is put into the pattern unescaped, so any regex characters in it act as
        // regex syntax.
        int[] existNumbers = existVariableNames
            .SelectMany(n => Regex.Matches(n, $@"^{templateName}(\d*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase))
            .Select(item => int.TryParse(item.Groups[1].Value, out int posNumber) ? posNumber : 0)
            .OrderBy(item => item)
            .ToArray();

        // For "Var", "var1" and "Var3" the numbers are 0, 1 and 3, so the result is "Var2". If 1
        // through 999998 are all taken, InvalidOperationException is thrown.
        for (int candidate = 1; candidate < 999999; candidate++)
        {
            if (!existNumbers.Contains(candidate))
            {
                return $"{templateName}{candidate}";
            }
        }
        
        throw new InvalidOperationException();
    }
}
