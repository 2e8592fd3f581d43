/*
 * Error for one name that several variables share. It is identified by the message plus the UIds
 * of every variable involved.
 */
using System.Collections.Immutable;

namespace StEditor.Application.Domain.ProgramCode.Errors;

/// <summary>
/// Error for one name shared by several variables. Equality covers every intersected id, in
/// order, so the same ids in another order differ.
/// </summary>
internal sealed class VariableNamesIntersectionError : ProgramCodeError
{
    /// <inheritdoc />
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        // The UIds are compared in array order, so the same UIds listed in a different order make
        // a different error. VariableName is not compared at all.
        // OfType boxes each Guid so the ids can join the object sequence.
        return base.GetEqualityAttributes().Concat(this.IntersectedVariableUIds.OfType<object>());
    }

    internal VariableNamesIntersectionError(string message, ImmutableArray<Guid> intersectedVariableUIds, string variableName)
        : base(message)
    {
        this.IntersectedVariableUIds = intersectedVariableUIds;
        this.VariableName = variableName;
    }

    internal string VariableName { get; }
    internal ImmutableArray<Guid> IntersectedVariableUIds { get; }
}
