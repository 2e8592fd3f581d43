/*
 * Validates a program's variables against a list of known variable types and gathers every problem
 * into one result. It first takes the program's own validity check over the type names. Then each
 * variable's type name is matched to a type, ignoring case. A matched type has the variable's
 * default value checked, and an unmatched one gives a type error. The per-variable results are
 * sequenced and folded into one error list. Name-intersection errors from the program are appended
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Errors;
using static FunctionalProgramming.Prelude;

namespace StEditor.Application.Domain;

internal sealed class ValidateVariablesService : IValidateVariablesService
{
    public Result<IEnumerable<ProgramCodeError>> ValidateBy(Program program, IEnumerable<VariableType> types)
    {
        // Materialized once because the types are read twice: for the names passed to the program
        // check and for the lookup done for each variable.
        var typesList = types.ToList();
        var errors = Ok<IEnumerable<ProgramCodeError>>(
            program.CheckVariablesForValidity(typesList.Select(type => type.Name)));

        errors = errors.Map(
            program
                .GetAllVariables()
                .Select(variable =>
                {
                    // Every variable is expected to have a type name; a missing one throws
                    // InvalidOperationException instead of producing a validation error.
                    var typeName = program.GetVariableTypeNameByUId(variable.UniqueId);
                    return typeName.Match(
                        variableTypeName => (variable, type: typesList.SingleOrDefault(
                            type => string.Equals(type.Name, variableTypeName, StringComparison.OrdinalIgnoreCase))
                            .AsOption()),
                        () => throw new InvalidOperationException());
                })
                .Select(type => type.type.Match(
                        variableType => ValidateDefaultValue(variableType, program, type.variable),
                        () => Ok<Option<VariableError>>(
                            Some<VariableError>(
                                new VariableTypeError(
                                    Properties.Resources.InvalidVariableTypeName,
                                    type.variable.UniqueId,
                                    type.variable.Name,
                                    type.variable.TypeName)))))
                .Sequence()
                .Map(
                    options =>
                        options.Aggregate(
                            FList<ProgramCodeError>.Empty,
                            (result, error) => error.Match(
                                result.AddFirst,
                                () => result),
                            list => list.AsEnumerable())
                ),
            (current, other) => current.Concat(other));

        // The name-intersection check runs after the type and default-value checks, so its errors
        // come after theirs in the combined sequence.
        return errors.Map(
            Ok<IEnumerable<ProgramCodeError>>(program.CheckVariableNameIntersection()),
            (current, other) => current.Concat(other));
    }

    /// <summary>
    /// Returns None when the variable has no default value or the value passes the type's check.
    /// InvalidValueForTypeException becomes a VariableDefaultValueError carrying its message, and
    /// any other exception becomes a Failure. The value is read from the program by unique id, but
    /// the error reports the snapshot's DefaultValue and throws if that is null.
    /// </summary>
    private static Result<Option<VariableError>> ValidateDefaultValue(
        VariableType variableType, Program program, VariableSnapshot variable)
    {
        var defaultValue = program.GetVariableDefaultValueByUId(variable.UniqueId);
        return defaultValue.Match(
            (value) => variableType.ValidateValue(value.ToString()).Match(
                _ => Ok<Option<VariableError>>(None),
                ex => ex is InvalidValueForTypeException invalidValue
                    ? Ok<Option<VariableError>>(
                        Some<VariableError>(
                            new VariableDefaultValueError(
                                invalidValue.Message,
                                variable.UniqueId,
                                variable.Name,
                                variable.DefaultValue ?? throw new InvalidOperationException())))
                    : Failure(ex)),
            () => Ok<Option<VariableError>>(None));
    }
}
