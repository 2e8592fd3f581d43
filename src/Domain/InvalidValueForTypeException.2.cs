using System;

namespace StEditor.Application.Domain;

internal sealed class InvalidValueForTypeException : Exception
{
    public InvalidValueForTypeException() { }
    
    public InvalidValueForTypeException(string message) : base(message) { }
    
    public InvalidValueForTypeException(string message, Exception innerException)
        : base(message, innerException) { }
}
