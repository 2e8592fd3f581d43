/*
 * Properties a variable declaration may carry. None is the first member, so it is the default
 * value.
 */
namespace StEditor.Application.Domain.ProgramCode;

public enum VariablePropertyEnum
{
    None, 
    Constant,
    Retain,
    Persistent
}
