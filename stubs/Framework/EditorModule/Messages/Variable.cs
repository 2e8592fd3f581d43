// Stand-in for the outside library EditorModule.Messages: Variable, VariableScope, VariableProperty.
namespace EditorModule.Messages;

public sealed class Variable
{
    public string Name { get; init; } = string.Empty;

    public string TypeName { get; init; } = string.Empty;

    public VariableProperty Property { get; init; }

    public VariableScope Scope { get; init; }

    public object? DefaultValue { get; init; }
}

public enum VariableScope
{
    Var,
    VarInOut,
    VarInput,
    VarOutput,
    VarStat,
    VarTemp
}

public enum VariableProperty
{
    None,
    Constant,
    Retain,
    Persistent
}
