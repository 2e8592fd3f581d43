/*
 * Declaration sections a variable can belong to. Var is the first member, so it is the default
 * value.
 */
namespace StEditor.Application.Domain.ProgramCode;

public enum VariableScopeEnum
{
    Var, 
    VarInput, 
    VarOutput, 
    VarInOut, 
    VarTemp, 
    VarStat,
}
