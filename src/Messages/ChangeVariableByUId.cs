/*
 * Carries one edited variable row from the editor: the variable and component UIds, the row
 * position, the raw text of name, scope, type, default value and property, a comment, the UIds of
 * variables currently marked with errors, and the sending agent.
 */
using AgentModel.Contract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StEditor.Application.Messages
{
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

        /// <summary>
        /// Every field is stored exactly as given, without parsing or checks. Scope, type, property
        /// and default value remain plain strings at this point.
        /// </summary>
        public ChangeVariableByUId(Guid variableUId,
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
            // The UIds are copied into an array, so later changes to the caller's sequence do not
            // reach the message. A null sequence makes ToArray throw ArgumentNullException.
            VariableWithErrorUIds = variableWithErrorUIds.ToArray();
        }
    }
}
