/*
 * Describes one error found on a variable: a message, the variable's name, the names of the
 * properties involved, and optional type, scope, property and default value details. All values
 * are set once in the constructor and exposed through get-only properties.
 */
using System.Collections.Immutable;
using FunctionalProgramming;

namespace StEditor.Application.ApplicationLayer;

public sealed class VariableError
{
    #region public properties

    /// <summary>
    /// Names of the properties the error refers to, stored exactly as passed in.
    /// </summary>
    public ImmutableArray<string> PropertyNames { get; }
    public string Message { get; }
    public string VariableName { get; }
    public Option<string> VariableTypeName { get; }
    public Option<string> VariableScope { get; }
    public Option<string> VariableProperty { get; }
    public Option<string> VariableDefaultValue { get; }

    #endregion

    /// <summary>
    /// Only code in this assembly can create instances. The four trailing nullable strings are
    /// optional and are assigned straight to Option&lt;string&gt; properties through the library's
    /// conversion from string.
    /// </summary>
    internal VariableError(
        ImmutableArray<string> propertyNames,
        string message,
        string variableName,
        string? variableTypeName = null,
        string? variableScope = null,
        string? variableProperty = null,
        string? variableDefaultValue = null)
    {
        PropertyNames = propertyNames;
        Message = message;
        VariableName = variableName;
        VariableTypeName = variableTypeName;
        VariableScope = variableScope;
        VariableProperty = variableProperty;
        VariableDefaultValue = variableDefaultValue;
    }
}
