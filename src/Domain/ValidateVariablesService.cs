/*
 * Collects every variable error of a program into one Result. The order is the program's type-name
 * checks, then per-variable checks of type and default value, then name clashes, all concatenated.
 * Per-variable errors are gathered with AddFirst, so they come out in reverse variable order. A
 * default-value check that fails with anything other than InvalidValueForTypeException turns the
 * whole Result into a failure.
 */
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Properties;

namespace StEditor.Application.Domain;

/// <summary>
/// Сервис проверки переменных на валидность
/// </summary>
internal sealed class ValidateVariablesService : IValidateVariablesService
{
    /// <summary>
    /// Проверяет валидность переменных из программы на основании переданных указателей типов
    /// </summary>
    /// <param name="program">Программа</param>
    /// <param name="types">Указатели типов на хранилище</param>
    /// <returns>Список ошибок переменных результат</returns>
    public Result<IEnumerable<ProgramCodeError>> ValidateBy(Program program, IEnumerable<VariableType> types)
    {
        // Materialized because the type list is searched once per variable.
        List<VariableType> typesList = types.ToList();
        
        // Every variable must have a type name; a missing one throws InvalidOperationException.
        // The type lookup ignores case, so SingleOrDefault throws if two types differ only in
        // case. An unknown type becomes a VariableTypeError.
        return Prelude.Ok<IEnumerable<ProgramCodeError>>(program.CheckVariablesForValidity(typesList.Select(type => type.Name)))
            .Map(program.GetAllVariables()
                    .Select(variable => (variable, type: program.GetVariableTypeNameByUId(variable.UniqueId)
                        .Match(
                            variableTypeName => typesList.SingleOrDefault(type => String.Equals(type.Name, variableTypeName, StringComparison.OrdinalIgnoreCase)).AsOption(),
                            () => throw new InvalidOperationException()
                        ))
                    )
                    .Select(pair => pair.type.Match(variableType => ValidateDefaultValue(variableType, program, pair.variable),
                            () => Result<Option<VariableError>>.Ok(Prelude.Some<VariableError>(new VariableTypeError(Resources.InvalidVariableTypeName, pair.variable.UniqueId, pair.variable.Name, pair.variable.TypeName)))
                        )
                    )
                    .Sequence()
                    .Map(options => options.Aggregate(FList<ProgramCodeError>.Empty, (result, error) => error.Match(result.AddFirst, () => result), list => list.AsEnumerable())),
                (errors, other) => errors.Concat(other)
            )
            .Map(Prelude.Ok<IEnumerable<ProgramCodeError>>(program.CheckVariableNameIntersection()),
                (errors, other) => errors.Concat(other));
    }

    private static Result<Option<VariableError>> ValidateDefaultValue(VariableType variableType, Program program, VariableSnapshot variable)
    {
        // A variable with no default value passes. An invalid default becomes a
        // VariableDefaultValueError with the exception's message and the snapshot's DefaultValue,
        // which must not be null.
        return program.GetVariableDefaultValueByUId(variable.UniqueId)
            .Match(defaultValue => variableType.ValidateValue(defaultValue.ToString())
                    .Match(_ => Result<Option<VariableError>>.Ok(Prelude.None), 
                        ex => ex is InvalidValueForTypeException invalidValueForType 
                            ? Result<Option<VariableError>>.Ok(Prelude.Some<VariableError>(new VariableDefaultValueError(invalidValueForType.Message, variable.UniqueId, variable.Name, variable.DefaultValue ?? throw new InvalidOperationException()))) 
                            : Result<Option<VariableError>>.Failure(ex)
                    ),
                () => Result<Option<VariableError>>.Ok(Prelude.None)
            );
    }
}
