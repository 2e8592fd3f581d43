// Stand-in for the outside library EditorModule.Messages.Events: variable events.
using UniformResourceName;

namespace EditorModule.Messages.Events;

public sealed class VariableAddedEvent : Event
{
    public VariableAddedEvent(string senderPluginName, Guid variableUId, string variableName, string typeName,
        string programName)
    {
        SenderPluginUrn = Urn.FromNss(senderPluginName);
        VariableUId = variableUId;
        VariableName = variableName;
        TypeName = typeName;
        ProgramName = programName;
    }

    public Guid VariableUId { get; }

    public string VariableName { get; }

    public string TypeName { get; }

    public string ProgramName { get; }
}

public sealed class VariableChangedEvent : Event
{
    public VariableChangedEvent(string senderPluginName, Guid variableUId, string variableName, string typeName,
        bool isValid, string programName)
    {
        SenderPluginUrn = Urn.FromNss(senderPluginName);
        VariableUId = variableUId;
        VariableName = variableName;
        TypeName = typeName;
        IsValid = isValid;
        ProgramName = programName;
    }

    public Guid VariableUId { get; }

    public string VariableName { get; }

    public string TypeName { get; }

    public bool IsValid { get; }

    public string ProgramName { get; }
}

public sealed class VariableRemovedEvent : Event
{
    public VariableRemovedEvent(string senderPluginName, Guid variableUId, Guid programComponentUId)
    {
        SenderPluginUrn = Urn.FromNss(senderPluginName);
        VariableUId = variableUId;
        ProgramComponentUId = programComponentUId;
    }

    public Guid VariableUId { get; }

    public Guid ProgramComponentUId { get; }
}
