using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StEditor.Application.Domain;

internal sealed class GenerateUniqueVariableNameService : IGenerateUniqueVariableNameService
{
    /// <summary>
    /// Returns the template followed by the smallest free positive number. With the names "Var",
    /// "var1" and "Var3" it gives "Var2". Matching ignores case, and a name equal to the bare
    /// template counts as suffix 0.
    /// </summary>
    public string GenerateByTemplateName(string templateName, IEnumerable<string> existVariableNames)
    {
        // The template is put into the pattern unescaped, so any regex characters in it act as
        // regex syntax.
        var suffixes = existVariableNames
            .SelectMany(n => Regex.Matches(n, $@"^{templateName}(\d*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase))
            .Select(item => int.TryParse(item.Groups[1].Value, out var number) ? number : 0)
            .OrderBy(item => item)
            .ToArray();
        
        // Counting stops below 999999. If every number is taken, an exception is thrown.
        for (var counter = 1; counter < 999999; counter++)
        {
            if (suffixes.Contains(counter))
                continue;

            return $"{templateName}{counter}";
        }

        throw new InvalidOperationException();
    }
}
