/*
 * Base for program-code validation errors, treated as value objects. Two errors are equal when
 * their messages match, and subclasses extend equality by appending their own attributes.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Base class for validation findings. Equality here compares only the message, and subclasses can
/// add more attributes.
/// </summary>
internal abstract class ProgramCodeError : ValueObject<ProgramCodeError>
{
    /// <inheritdoc />
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return this.Message;
    }
    
    protected ProgramCodeError(string message)
    {
        this.Message = message;
    }

    internal string Message { get; }
}
