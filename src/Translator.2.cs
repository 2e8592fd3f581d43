/*
 * Static mappers that turn domain variable snapshots and program code errors into EditorModule and
 * application-layer types. Variable conversion relies on the private scope and property switches,
 * which throw NotSupportedException for any value they do not list. Error conversion maps each
 * per-variable error one to one. It then expands each name intersection error into per-id errors,
 * unless a name error for that variable already exists, and returns variable errors first and
 * intersection errors after.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using EditorModule.Messages;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Errors;

namespace StEditor.Application;

class Translator
{
    /// <summary>
    /// Scope and property go through the nullable-enum mappers below, so a null or unlisted value
    /// there throws NotSupportedException; name, type and default value are copied as they are.
    /// </summary>
    internal static EditorModule.Messages.Variable To(VariableSnapshot v)
    {
        return new EditorModule.Messages.Variable
        {
            Name = v.Name,
            TypeName = v.TypeName,
            Property = To(v.Property.Value),
            Scope = To(v.Scope.Value),
            DefaultValue = v.DefaultValue
        };
    }

    internal static IImmutableList<ApplicationLayer.VariableError> To(IEnumerable<ProgramCodeError> errors)
    {
        // Materialised once so both OfType passes read the same items without enumerating the
        // input again.
        var errorList = errors.ToList();

        // This is lazy: the Select reruns each time propertyErrors is enumerated, here once per
        // intersection error and once in the loop below, and an unmapped subtype throws
        // NotSupportedException.
        var propertyErrors = errorList
            .OfType<Domain.ProgramCode.Errors.VariableError>()
            .Select(To);

        // Each intersection error receives the mapped variable errors as a collection, so it can
        // skip names that are already reported.
        var scopeIntersectionErrors = errorList
            .OfType<VariableNamesIntersectionError>()
            .SelectMany(error => To(error, [.. propertyErrors]));

        var result = new List<ApplicationLayer.VariableError>();

        // The order is fixed: every mapped variable error comes first, then the intersection
        // errors, whatever the input order. For example, an intersection for X with ids a and b
        // plus a name error for x yields only the name error; without the name error, it yields
        // two errors for X.
        foreach (var error in propertyErrors.Concat(scopeIntersectionErrors))
        {
            result.Add(error);
        }

        return result.ToImmutableList();
    }

    /// <summary>
    /// The six scope values map one to one; null or any other value throws NotSupportedException.
    /// </summary>
    private static VariableScope To(VariableScopeEnum? e)
    {
        return e switch
        {
            VariableScopeEnum.Var => VariableScope.Var,
            VariableScopeEnum.VarInOut => VariableScope.VarInOut,
            VariableScopeEnum.VarInput => VariableScope.VarInput,
            VariableScopeEnum.VarOutput => VariableScope.VarOutput,
            VariableScopeEnum.VarStat => VariableScope.VarStat,
            VariableScopeEnum.VarTemp => VariableScope.VarTemp,

            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// The four property values map one to one; null or any other value throws
    /// NotSupportedException.
    /// </summary>
    private static VariableProperty To(VariablePropertyEnum? e)
    {
        return e switch
        {
            VariablePropertyEnum.None => VariableProperty.None,
            VariablePropertyEnum.Constant => VariableProperty.Constant,
            VariablePropertyEnum.Retain => VariableProperty.Retain,
            VariablePropertyEnum.Persistent => VariableProperty.Persistent,

            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Each subtype fills PropertyNames with the field or fields it concerns and sets only the
    /// matching invalid-value slot. The combination error names both scope and property, the
    /// default value is turned into text with ToString, and any other subtype throws
    /// NotSupportedException.
    /// </summary>
    private static ApplicationLayer.VariableError To(Domain.ProgramCode.Errors.VariableError error)
        => error switch
        {
            VariableNameError varName =>
                new ApplicationLayer.VariableError(
                    PropertyNames: ["VariableName"],
                    ErrorMessage: varName.Message,
                    VariableName: varName.VariableName,
                    InvalidValue: null,
                    InvalidScopeInputValue: null,
                    InvalidPropertyInputValue: null,
                    InvalidDefaultValue: null),

            VariableTypeError varType =>
                new ApplicationLayer.VariableError(
                    PropertyNames: ["VariableTypeName"],
                    ErrorMessage: varType.Message,
                    VariableName: varType.VariableName,
                    InvalidValue: varType.InvalidTypeName,
                    InvalidScopeInputValue: null,
                    InvalidPropertyInputValue: null,
                    InvalidDefaultValue: null),

            VariableScopeError varScope =>
                new ApplicationLayer.VariableError(
                    PropertyNames: ["VariableScope"],
                    ErrorMessage: varScope.Message,
                    VariableName: varScope.VariableName,
                    InvalidValue: null,
                    InvalidScopeInputValue: varScope.InvalidScope.GetInputValue(),
                    InvalidPropertyInputValue: null,
                    InvalidDefaultValue: null),

            VariablePropertyError varProperty =>
                new ApplicationLayer.VariableError(
                    PropertyNames: ["VariableProperty"],
                    ErrorMessage: varProperty.Message,
                    VariableName: varProperty.VariableName,
                    InvalidValue: null,
                    InvalidScopeInputValue: null,
                    InvalidPropertyInputValue: varProperty.InvalidProperty.GetInputValue(),
                    InvalidDefaultValue: null),

            VariableDefaultValueError varDefaultValue =>
                new ApplicationLayer.VariableError(
                    PropertyNames: ["DefaultValue"],
                    ErrorMessage: varDefaultValue.Message,
                    VariableName: varDefaultValue.VariableName,
                    InvalidValue: null,
                    InvalidScopeInputValue: null,
                    InvalidPropertyInputValue: null,
                    InvalidDefaultValue: varDefaultValue.InvalidValue.ToString()),

            VariableScopePropertyCombinationError varCombination =>
                new ApplicationLayer.VariableError(
                    PropertyNames: ["VariableScope", "VariableProperty"],
                    ErrorMessage: varCombination.Message,
                    VariableName: varCombination.VariableName,
                    InvalidValue: null,
                    InvalidScopeInputValue: varCombination.InvalidScope.GetInputValue(),
                    InvalidPropertyInputValue: varCombination.InvalidProperty.GetInputValue(),
                    InvalidDefaultValue: null),

            _ => throw new NotSupportedException()
        };

    private static IEnumerable<ApplicationLayer.VariableError> To(
        VariableNamesIntersectionError error, IReadOnlyCollection<ApplicationLayer.VariableError> errors)
    {
        // The filter ignores uid, so either every id survives or none does. None survive when a
        // mapped error has the same variable name, compared ignoring case, and exactly one
        // property name, VariableName. Each survivor becomes a name error with the intersection's
        // message and name; the id itself is not stored, so two ids give two identical errors.
        return error.IntersectedVariableUIds
            .Where(uid => !errors.Any(e =>
                string.Equals(e.VariableName, error.VariableName, StringComparison.OrdinalIgnoreCase) &&
                e.PropertyNames.Length == 1 &&
                string.Equals(e.PropertyNames[0], "VariableName", StringComparison.Ordinal)))
            .Select(uid => new ApplicationLayer.VariableError(
                ["VariableName"],
                error.Message,
                error.VariableName,
                null,
                null,
                null,
                null));
    }
}
