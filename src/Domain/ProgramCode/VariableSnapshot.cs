/*
 * Immutable carrier for one variable's full state: CreateSnapshot produces it, and Variable's
 * snapshot constructor reads it to rebuild the variable. Equality covers all seven values; the
 * default value is compared as an object, and scope and property are compared by their raw text
 * and parsed value.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode
{
    /// <summary>
    /// Immutable copy of a variable. Scope and Property take part in equality through their own raw
    /// text and parsed value.
    /// </summary>
    public sealed class VariableSnapshot : ValueObject<VariableSnapshot>
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public VariableScope Scope { get; }
        public string TypeName { get; }
        public object? DefaultValue { get; }

        public VariableProperty Property { get; }

        public string Comment { get; }

        internal VariableSnapshot(
                           Guid uniqueId,
                           string name,
                           VariableScope scope, string typeName,
                           VariableProperty property, string comment,
                            object? defaultValue = null)
        {
            UniqueId = uniqueId;
            Name = name;
            Scope = scope;
            TypeName = typeName;
            DefaultValue = defaultValue;
            Property = property;
            Comment = comment;
        }

        /// <summary>
        /// A field added to Variable needs a matching entry here, or two snapshots that differ only
        /// in that field compare equal.
        /// </summary>
        protected override IEnumerable<object?> GetEqualityAttributes()
        {
            yield return UniqueId;
            yield return Name;
            yield return Scope;
            yield return TypeName;
            // DefaultValue is compared through the equality of its own runtime type.
            yield return DefaultValue;
            yield return Property;
            yield return Comment;
        }
    }
}
