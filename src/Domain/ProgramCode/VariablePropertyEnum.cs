/*
 * Properties a variable declaration may carry. None is the first member, so it is the default
 * value.
 */
namespace StEditor.Application.Domain.ProgramCode;

/// <summary>
/// None must stay first, because it is the default value of the enum.
/// </summary>
public enum VariablePropertyEnum
{
    None, 
    Constant,
    Retain,
    Persistent
}
