/*
 * Declaration sections a variable can belong to. Var is the first member, so it is the default
 * value.
 */
namespace StEditor.Application.Domain.ProgramCode;

/// <summary>
/// Var must stay first, because it is the default value of the enum.
/// </summary>
public enum VariableScopeEnum
{
    Var, 
    VarInput, 
    VarOutput, 
    VarInOut, 
    VarTemp, 
    VarStat,
}
