/*
 * Splits the text of a .st file into its kind keyword, instance name, return type (functions:
 * "FUNCTION name : type") and body, the lines between the header line and the closing END_ line;
 * text of another kind throws FormatException. Format puts such a text together again.
 */
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;

namespace StEditor.Application.Infrastructure;

internal sealed class ParseSourceCodeService : IParseSourceCodeService
{
    private const string ProgramKeyword = "PROGRAM";
    private const string FunctionKeyword = "FUNCTION";
    private const string FunctionBlockKeyword = "FUNCTION_BLOCK";

    public ComponentData ParseProgram(string sourceCode)
    {
        var (name, body) = Split(sourceCode, ProgramKeyword);
        return new ComponentData(ProgramKeyword, name, body);
    }

    public ComponentData ParseFunctionBlock(string sourceCode)
    {
        var (name, body) = Split(sourceCode, FunctionBlockKeyword);
        return new ComponentData(FunctionBlockKeyword, name, body);
    }

    public ComponentDataWithReturnValue ParseFunction(string sourceCode)
    {
        var (nameAndType, body) = Split(sourceCode, FunctionKeyword);
        var colon = nameAndType.IndexOf(':');
        if (colon < 0)
        {
            throw new FormatException("A FUNCTION header needs a return type: FUNCTION name : type.");
        }
        return new ComponentDataWithReturnValue(FunctionKeyword, nameAndType[..colon].Trim(), nameAndType[(colon + 1)..].Trim(), body);
    }

    public string Format(string componentType, string instanceName, string content, string? returnType = null)
    {
        var header = string.IsNullOrWhiteSpace(returnType)
            ? $"{componentType} {instanceName}"
            : $"{componentType} {instanceName} : {returnType}";
        return string.Join(Environment.NewLine, header, content ?? string.Empty, "END_" + componentType);
    }

    /// <summary>
    /// Returns the header text after the keyword and the body. The first non-blank line must start
    /// with the keyword and the last non-blank line must be END_keyword (both ignoring case).
    /// </summary>
    private static (string Header, string Body) Split(string sourceCode, string keyword)
    {
        var newLine = sourceCode.Contains("\r\n") ? "\r\n" : "\n";
        var lines = sourceCode.ReplaceLineEndings("\n").Split('\n');
        var first = Array.FindIndex(lines, line => !string.IsNullOrWhiteSpace(line));
        var last = Array.FindLastIndex(lines, line => !string.IsNullOrWhiteSpace(line));
        if (first < 0 || first == last)
        {
            throw new FormatException($"The text is not a {keyword}: it needs a header line and an END_{keyword} line.");
        }

        var header = lines[first].Trim();
        var space = header.IndexOfAny([' ', '\t']);
        if (space < 0 || !string.Equals(header[..space], keyword, StringComparison.OrdinalIgnoreCase))
        {
            throw new FormatException($"The text is not a {keyword}: its header is \"{header}\".");
        }
        if (!string.Equals(lines[last].Trim(), "END_" + keyword, StringComparison.OrdinalIgnoreCase))
        {
            throw new FormatException($"The text is not a {keyword}: it does not end with END_{keyword}.");
        }

        return (header[space..].Trim(), string.Join(newLine, lines[(first + 1)..last]));
    }
}
