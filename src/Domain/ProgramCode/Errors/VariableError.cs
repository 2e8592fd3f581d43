/*
 * Base for errors tied to a single variable. Equality appends the variable UId after the message.
 * VariableName is kept for display only and never takes part in comparisons.
 */
namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Base for errors tied to one variable. Two such errors compare equal only when their variable
/// ids match too.
/// </summary>
internal abstract class VariableError : ProgramCodeError
{
    /// <inheritdoc />
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        return base.GetEqualityAttributes().Append(this.VariableUId);
    }

    protected VariableError(string message, Guid variableUId, string variableName) : base(message)
    {
        this.VariableUId = variableUId;
        this.VariableName = variableName;
    }
    
    internal Guid VariableUId { get; }
    internal string VariableName { get; }
}
