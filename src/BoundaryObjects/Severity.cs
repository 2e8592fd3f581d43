/*
 * Message severity levels, from Error down to Hint. Error is the first member, so it is the
 * default value.
 */
namespace StEditor.Application.BoundaryObjects;

public enum Severity
{
    Error,
    Warning,
    Information,
    Hint
}
