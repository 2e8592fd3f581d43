/*
 * A serializer query about whether the given function snapshot has been saved, with the snapshot
 * stored as passed.
 */
using AgentModel;
using StEditor.Application.Domain.Function;

namespace StEditor.Application.Messages;

internal class HasFunctionBeenSaved : ISerializerMessage
{
    public FunctionSnapshot Function { get; }

    internal HasFunctionBeenSaved(FunctionSnapshot function)
    {
        Function = function;
    }
}
