using AgentModel;

namespace StEditor.Application.Domain.Events
{
    /// <summary>
    /// Represents an event indicating that a variable has changed.
    /// </summary>
    public class VariableChanged : DomainEvent
    {
        /// <summary>
        /// Same fields as VariableAdded, so listeners can treat a change like a new entry.
        /// </summary>
        public Guid VariableUId { get;}

        public string Name { get; }

        public string TypeName { get; }

        public string ProgramName { get; }

        public VariableChanged(Guid variableUId, string name, string typeName, string programName)
        {
            this.VariableUId = variableUId;
            this.Name = name;
            this.TypeName = typeName;
            this.ProgramName = programName;
        }
    }
}
