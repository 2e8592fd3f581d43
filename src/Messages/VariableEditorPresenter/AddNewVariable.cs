/*
 * A message describing one variable to add in the variable editor. Apart from its UId, all of its
 * details are plain strings, and the default value may be null.
 */
namespace StEditor.Application.Messages.VariableEditorPresenter
{
    public sealed class AddNewVariable
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public string Scope { get; }
        public string TypeName { get; }
        public string? DefaultValue { get; }
        public string Property { get; }
        public string Comment { get; }

        /// <summary>
        /// The parameters are not in the order of the properties: comment comes before scope and
        /// property, and defaultValue is last, optional and null by default.
        /// </summary>
        internal AddNewVariable(Guid uniqueId, string name, string typeName, string comment, string scope, string property, string? defaultValue = null) 
        {
            UniqueId = uniqueId;
            Name = name;
            TypeName = typeName;
            Comment = comment;
            Scope = scope;
            Property = property;
            DefaultValue = defaultValue;
        }
    }
}
