/*
 * An immutable, string-based view of a variable for the user interface, built either directly or
 * from a VariableSnapshot.
 */
using System;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.BoundaryObjects
{
    /// <summary>
    /// Variable in display form: scope, property and default value are all strings.
    /// </summary>
    public sealed class VariableData
    {
        public Guid UniqueId { get; }

        public string Name { get; }

        public string Scope { get; }

        public string TypeName { get; }

        public string DefaultValue { get; }

        public string Property { get; }

        public string Comment { get; }

        public VariableData(Guid uniqueId, string name, string scope, string typeName, string defaultValue, string property, string comment)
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
        /// Converts a snapshot field by field: scope and property go through GetInputValue, and a
        /// null default value, or a null result from ToString, becomes an empty string, so
        /// DefaultValue is never null when built here.
        /// </summary>
        public static VariableData From(VariableSnapshot snapshot)
            => new VariableData(
                snapshot.UniqueId,
                snapshot.Name,
                snapshot.Scope.GetInputValue(),
                snapshot.TypeName,
                snapshot.DefaultValue?.ToString() ?? string.Empty,
                snapshot.Property.GetInputValue(),
                snapshot.Comment
            );
    }
}
