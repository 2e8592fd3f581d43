// Stand-in for the outside library FunctionalProgramming: Unit, the value of "no result".
namespace FunctionalProgramming;

/// <summary>The single value of a computation that has nothing to return.</summary>
public readonly struct Unit
{
    public static readonly Unit Default = default;
}
