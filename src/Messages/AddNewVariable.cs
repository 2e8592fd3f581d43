/*
 * Immutable message describing a variable to add to a POU component; every value is set once by
 * the internal constructor and exposed through read-only properties.
 */
using System;

namespace StEditor.Application.Messages;

/// <summary>
/// Сообщение о необходимости добавить новую переменную в компонент POU
/// </summary>
public sealed class AddNewVariable
{
    public Guid UniqueId { get; }

    public string Name { get; }

    public string Scope { get; }

    public string TypeName { get; }

    public string DefaultValue { get; }

    public string Property { get; }

    public string Comment { get; }

    /// <summary>
    /// The positional order is name, type, comment, scope, property, which differs from the
    /// property order; omitting defaultValue leaves DefaultValue null.
    /// </summary>
    internal AddNewVariable(
        Guid uniqueId,
        string name,
        string typeName,
        string comment,
        string scope,
        string property,
        string defaultValue = null)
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
