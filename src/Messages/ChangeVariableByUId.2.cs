using System;
using System.Collections.Generic;
using System.Linq;
using AgentModel.Contract;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Application.Messages;

public sealed class ChangeVariableByUId
{
    internal Guid VariableUId { get; }

    internal Guid ComponentUId { get; }

    /// <summary>
    /// Position of the variable in the component's variable list.
    /// </summary>
    internal int OrdinalNumber { get; }

    internal string VariableName { get; }

    internal string VariableScope { get; }

    internal string VariableTypeName { get; }

    internal string DefaultValue { get; }

    internal string VariableProperty { get; }

    internal string Comment { get; }

    /// <summary>
    /// Uids of variables that currently show errors, taken as a snapshot when the message is
    /// created.
    /// </summary>
    internal IReadOnlyCollection<Guid> VariableWithErrorUIds { get; }

    internal IAgent Presenter { get; }

    public ChangeVariableByUId(
        Guid variableUId,
        Guid componentUId,
        int ordinalNumber,
        string variableName,
        string variableScope,
        string variableTypeName,
        string defaultValue,
        string variableProperty,
        string comment,
        IEnumerable<Guid> variableWithErrorUIds,
        IAgent sender)
    {
        VariableUId = variableUId;

        ComponentUId = componentUId;

        OrdinalNumber = ordinalNumber;

        VariableName = variableName;

        VariableScope = variableScope;

        VariableTypeName = variableTypeName;

        DefaultValue = defaultValue;

        VariableProperty = variableProperty;

        Comment = comment;

        Presenter = sender;

        // The error uids are copied into an array, so later changes to the source sequence are not
        // seen; a null sequence throws here.
        VariableWithErrorUIds = variableWithErrorUIds.ToArray();
    }
}
