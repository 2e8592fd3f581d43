/*
 * Immutable record of one variable validation error. It holds the message and variable name along
 * with the optional type, scope, property and default value text that go with them.
 */
using System.Collections.Immutable;
using FunctionalProgramming;

namespace StEditor.Application.Domain.Component;

public sealed class VariableError
{
    /// <summary>
    /// Names of the properties that the error refers to.
    /// </summary>
    public ImmutableArray<string> PropertyNames { get; }
    
    public string Message { get; }
    public string VariableName { get; }
    public Option<string> VariableTypeName { get; }
    public Option<string> VariableScope { get; }
    public Option<string> VariableProperty { get; }
    public Option<string> VariableDefaultValue { get; }

    /// <summary>
    /// Only this assembly can create an error. Omitted details default to null and reach the Option
    /// properties through an implicit conversion from string.
    /// </summary>
    internal VariableError(ImmutableArray<string> propertyNames, string message, string variableName, string? variableTypeName = null, string? variableScope = null, string? variableProperty = null, string? variableDefaultValue = null)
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
