/*
 * A repository request that carries a single variable type name to look up, stored without any
 * check.
 */
using System.Collections.Immutable;

namespace StEditor.Application.Messages.VariableTypeRepository;

internal sealed class LoadVariableTypeByName
{
    internal string Name { get; }

    internal LoadVariableTypeByName(string name)
    {
        Name = name;
    }
}
