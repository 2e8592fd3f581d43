using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Base class for validation findings. Equality here compares only the message, and subclasses can
/// add more attributes.
/// </summary>
internal abstract class ProgramCodeError : ValueObject<ProgramCodeError>
{
    internal string Message { get; }

    protected ProgramCodeError(string message)
    {
        Message = message;
    }

    protected override IEnumerable<object?> GetEqualityAttributes()
    {
        yield return Message;
    }
}
