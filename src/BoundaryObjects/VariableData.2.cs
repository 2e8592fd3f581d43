using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.BoundaryObjects
{
    /// <summary>
    /// Variable in display form: scope, property and default value are all strings.
    /// </summary>
    public sealed class VariableData
    {
        public Guid UniqueId { get; }

        public string Name { get;}

        public string Scope { get; }

        public string TypeName { get; }

        public string DefaultValue { get; }

        public string Property { get; }

        public string Comment { get; }


        public VariableData(Guid uniqueId, string name, string scope, string typeName, string defaultValue, string property, string comment)
        {
            this.UniqueId = uniqueId;
            this.Name = name;
            this.Scope = scope;
            this.TypeName = typeName;
            this.DefaultValue = defaultValue;
            this.Property = property;
            this.Comment = comment;
        }

        /// <summary>
        /// A null default becomes an empty string, so callers never see null there.
        /// </summary>
        public static VariableData From(VariableSnapshot snapshot) =>
            new VariableData(
                snapshot.UniqueId,
                snapshot.Name,
                snapshot.Scope.GetInputValue(),
                snapshot.TypeName,
                snapshot.DefaultValue?.ToString() ?? string.Empty,
                snapshot.Property.GetInputValue(),
                snapshot.Comment);
    }
}
