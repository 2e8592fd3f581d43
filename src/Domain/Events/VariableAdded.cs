/*
 * Event announcing a newly added variable. It carries the variable's UId, name and type name, plus
 * the name of the program it belongs to.
 */
using AgentModel;

namespace StEditor.Application.Domain.Events;

/// <summary>
/// Raised when a variable is added, naming the program that owns it.
/// </summary>
public class VariableAdded : DomainEvent
{
    public Guid VariableUId { get; }
    public string Name { get; }
    public string TypeName { get; }
    public string ProgramName { get; }

    public VariableAdded(Guid variableUId, string name, string typeName, string programName)
    {
        this.VariableUId = variableUId;
        this.Name = name;
        this.TypeName = typeName;
        this.ProgramName = programName;
    }
}
