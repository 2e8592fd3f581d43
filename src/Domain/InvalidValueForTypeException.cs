/*
 * Signals that a value does not fit a variable type; ValidateVariablesService turns this exception
 * into a default-value error instead of a failure.
 */
namespace StEditor.Application.Domain;

/// <summary>
/// Ошибка несоответствия значения переменной заданному типу
/// </summary>
internal sealed class InvalidValueForTypeException : Exception
{
    public InvalidValueForTypeException()
    {
    }

    public InvalidValueForTypeException(string message)
        : base(message)
    {
    }

    public InvalidValueForTypeException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
