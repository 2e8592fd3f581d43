/*
 * Immutable description of a variable's type: its own name, base type name, optional size, CLR
 * Type, optional comparable bounds and default value. All of these are fixed in the constructor
 * and never change afterwards.
 */
namespace StEditor.Application.Domain.ProgramCode
{
/// <summary>
/// Plain data carrier used to rebuild a VariableType. It has no equality of its own, and the
/// rebuild checks the same invariants as the constructor.
/// </summary>
internal sealed class VariableTypeSnapshot
{
    internal string Name { get; }
    internal string BaseTypeName { get; }
    /// <summary>
    /// Nullable. The constructor stores whatever is passed, including null.
    /// </summary>
    internal int? Size  { get;}
    internal Type Type { get; }
    internal IComparable? MinValue { get; }
    internal IComparable? MaxValue  { get;}
    internal object? DefaultValue  { get;}
    
    internal VariableTypeSnapshot(string name, string baseTypeName, int? size, Type type, IComparable? minValue, 
        IComparable? maxValue,
                                  object? defaultValue)
    {
        Name = name;
        BaseTypeName = baseTypeName;
        Size = size;
        Type = type;
        MinValue = minValue;
        MaxValue = maxValue;
        DefaultValue = defaultValue;
    }
}
}
