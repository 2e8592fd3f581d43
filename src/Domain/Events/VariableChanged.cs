using AgentModel;

namespace StEditor.Application.Domain.Events;

/// <summary>
/// Event announcing that a variable was changed. It carries the variable's UId, resulting name and
/// type name, and the owning program's name.
/// </summary>
public class VariableChanged : DomainEvent
{
    /// <summary>
    /// Same fields as VariableAdded, so listeners can treat a change like a new entry.
    /// </summary>
    public Guid VariableUId { get; }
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
