/*
 * Declares validation of a Program against the known variable types. The result is a Result that
 * wraps a sequence of ProgramCodeError values.
 */
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Errors;

namespace StEditor.Application.Domain;

/// <summary>
/// A successful Result can still hold a list of program code errors. Failure is reserved for a
/// validation that could not run.
/// </summary>
internal interface IValidateVariablesService
{
    internal Result<IEnumerable<ProgramCodeError>> ValidateBy(Program program, IEnumerable<VariableType> types);
}
