/*
 * Command asking an aggregate to replace the editable fields of the variable with the given UId:
 * name, type name, scope, property, comment and default value. It only carries the data; the
 * handling aggregate applies it.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode.Commands;

/// <summary>
/// Command that replaces every editable field of the variable with this id in one step.
/// </summary>
internal sealed class ChangeVariableByUId : AggregateCommand
{
    internal Guid VariableUId { get; }
    internal string VariableName { get; }
    internal VariableScope VariableScope { get; }
    internal string VariableTypeName { get; }
    internal object? DefaultValue { get; }
    internal VariableProperty VariableProperty { get; }
    internal string? Comment { get; }

    /// <summary>
    /// Parameter order differs from property order: type name and comment come before scope and
    /// property. defaultValue is optional, so callers that omit it send null.
    /// </summary>
    internal ChangeVariableByUId(Guid variableUId, string variableName, string variableTypeName, string? comment, VariableScope variableScope, VariableProperty variableProperty,
        object? defaultValue = null)
    {
        this.VariableUId = variableUId;
        this.VariableName = variableName;
        this.VariableScope = variableScope;
        this.VariableTypeName = variableTypeName;
        this.DefaultValue = defaultValue;
        this.VariableProperty = variableProperty;
        this.Comment = comment;
    }
}
