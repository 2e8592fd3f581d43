/*
 * Variable entity holding a name, type name, scope, property, comment and default value, and
 * convertible to and from VariableSnapshot. Change replaces every mutable field at once. The four
 * check methods each return either an empty sequence or a single error, which lets Program
 * concatenate them without throwing.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Properties;
using System.Text.RegularExpressions;

namespace StEditor.Application.Domain.ProgramCode;

internal class Variable : Entity<Guid>
{
    private VariableScope _scope;
    private VariableProperty _property;
    private string _comment;
    public override Guid UniqueId { get; }

    internal string Name { get; private set; }

    internal string TypeName { get; private set; }

    internal object? DefaultValue { get; private set; }

    internal Variable
    (
        Guid uniqueId,
        string name,
        VariableScope scope,
        string typeName,
        VariableProperty property,
        string comment,
        object? defaultValue = null
    )
    {
        UniqueId = uniqueId;
        Name = name;
        _scope = scope;
        TypeName = typeName;
        DefaultValue = defaultValue;
        _property = property;
        _comment = comment;
    }

    internal Variable(VariableSnapshot snapshot)
    {
        UniqueId = snapshot.UniqueId;
        Name = snapshot.Name;
        _scope = snapshot.Scope;
        TypeName = snapshot.TypeName;
        DefaultValue = snapshot.DefaultValue;
        _property = snapshot.Property;
        _comment = snapshot.Comment;
    }

    internal VariableSnapshot CreateSnapshot()
        => new
        (
            UniqueId,
            Name,
            _scope,
            TypeName,
            _property,
            _comment,
            DefaultValue
        );

    /// <summary>
    /// Overwrites all fields together. defaultValue defaults to null, so a caller that omits it
    /// clears any existing default.
    /// </summary>
    internal void Change(string name, string typeName, string comment, VariableScope scope, VariableProperty property, object? defaultValue = null)
    {
        Name = name;
        TypeName = typeName;
        _scope = scope;
        _property = property;
        _comment = comment;
        DefaultValue = defaultValue;
    }

    internal IEnumerable<ProgramCodeError> CheckNameForValidity(IEnumerable<string> typeNames)
    {
        // The name must start with a letter and may continue with letters, digits, '_' and '.',
        // with no "__" anywhere. For example, "motor_1" passes, while "motor__1" and "1motor"
        // fail. A name that equals any entry of typeNames ignoring case is also invalid.
        var isInvalidName = Regex.Match
        (
            Name,
            "^(?!.*__.*)[a-zA-Z][a-zA-Z0-9_.]*(?<!__)$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase
        ).Success is false
        || typeNames.Any(item => string.Equals(item, Name, StringComparison.OrdinalIgnoreCase));

        return isInvalidName
            ? [new VariableNameError(Resources.InvalidVariableName, UniqueId, Name)]
            : [];
    }

    /// <summary>
    /// Scope counts as valid when its wrapped nullable Value is set; property is checked the same
    /// way below.
    /// </summary>
    internal IEnumerable<ProgramCodeError> CheckScopeForValidity()
        => _scope.Value.HasValue
            ? []
            : [new VariableScopeError(Resources.InvalidVariableScope, UniqueId, Name, _scope)];

    internal IEnumerable<ProgramCodeError> CheckPropertyForValidity()
        => _property.Value.HasValue
            ? []
            : [new VariablePropertyError(Resources.InvalidVariableProperty, UniqueId, Name, _property)];

    /// <summary>
    /// Two rules are checked and the first match wins. A Constant property with scope VarInput,
    /// VarOutput or VarInOut gives one error, and scope VarTemp with Persistent or Retain gives the
    /// other. Any other pairing, including unset values, yields no error.
    /// </summary>
    internal IEnumerable<ProgramCodeError> CheckScopePropertyCombinationError()
    {
        if (_property.Value == VariablePropertyEnum.Constant
            && _scope.Value is VariableScopeEnum.VarInput
                                or VariableScopeEnum.VarOutput
                                or VariableScopeEnum.VarInOut)
        {
            return [new VariableScopePropertyCombinationError(Resources.InvalidVariableScopeForConstantProperty, UniqueId, Name, _scope, _property)];
        }

        if (_scope.Value == VariableScopeEnum.VarTemp
            && _property.Value is VariablePropertyEnum.Persistent
                                or VariablePropertyEnum.Retain)
        {
            return [new VariableScopePropertyCombinationError(Resources.InvalidVariablePropertyForScope, UniqueId, Name, _scope, _property)];
        }

        return [];
    }
}
