using System.Collections.Immutable;

namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Error for one name shared by several variables. Equality covers every intersected id, in
    /// order, so the same ids in another order differ.
    /// </summary>
    internal sealed class VariableNamesIntersectionError : ProgramCodeError
    {
        internal string VariableName { get; }

        internal ImmutableArray<Guid> IntersectedVariableUIds { get; }

        internal VariableNamesIntersectionError(
            string message, 
            ImmutableArray<Guid> intersectedVariableUIds,
            string variableName) : base(message)
        {
            this.IntersectedVariableUIds = intersectedVariableUIds;
            this.VariableName = variableName;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            // OfType boxes each Guid so the ids can join the object sequence; the name is not part
            // of equality.
            return base.GetEqualityAttributes().Concat(this.IntersectedVariableUIds.OfType<object>());
        }
    }
}
